/*
 * Builds the game's shared models, shader effects and template entities once, then hands scenes
 * configured clones of those templates. Initialise fills a single static instance, and every
 * static Add…ToScene method reads that instance, so Initialise must run before any of them. Each
 * spawn method registers the needed graphics instance in the scene under a fixed key if it is
 * missing, clones the template, attaches fresh colliders or AI from the private helpers, and adds
 * the clone to the scene. The collision callbacks choose outcomes by matching entity names such as
 * Bolt, Mine, Missile, Carrier and Waypoint. The player's callbacks drain the HUD shield and hull
 * values and write the static NextScene and AfterJumpScene fields to send play to a death scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using TalmeVo;
using TalmeVo.Framework;
using TalmeVo.Framework.Graphics;
using TalmeVo.Framework.Input;
using TalmeVo.Framework.Physics.Collision;
using TalmeVo.Framework.AI;
using TalmeVo.Framework.Audio;
using TalmeVo.Framework.Graphics.GPUParticles;
using RAD_Infinitum.Behaviours;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace RAD_Infinitum
{
    /// <summary>
    /// Create an encapsulated instance for all gameplay objects and their templates.
    /// </summary>
    public class GameplayObjects
    {
        //Speed of the player's and enemty bolts
        public static readonly float _BOLT_SPEED = 100.0f;
        //Amount of time (in sec) before the bolt entity is disabled
        public static readonly float _BOLT_LIFETIME = 2.0f;
        //Speed used by the enemy drones
        public static readonly float _ENEMY_DRONE_SPEED = 20.0f;
        //Speed used by the enemy carrier
        public static readonly float _ENEMY_CARRIER_SPEED = 20.0f;
        //Speed used by the player's missile object
        public static readonly float _MISSILE_SPEED = 75.0f;
        //Distance missile will avoid other missile fire objects
        public static readonly float _MISSILE_AVOID_DISTANCE = 5.0f;
        //Speed used by the player's fighter functions
        public static readonly float _PLAYER_SPEED = 30.0f;
        //Number of bullet objects to load inside the pool for the player's fire function
        public static readonly int _PLAYER_BOLT_COUNT = 40;
        //Number of missile objects to load inside the pool for the player's fire function
        public static readonly int _PLAYER_MISSILE_COUNT = 6;

        //Scene values
        public static int CurrentScene = SceneObject.SCENE_1;
        /// <summary>
        /// Scene selection state is kept in public static fields. Within this class only NextScene
        /// and AfterJumpScene are written, and only from the player's collision and out-of-bounds
        /// callbacks, which store the current scene in AfterJumpScene and a death scene in
        /// NextScene.
        /// </summary>
        public static int NextScene = SceneObject.SCENE_1;
        public static int PreviousScene = SceneObject.DEFAULT;
        public static int AfterJumpScene = SceneObject.SCENE_1;
        public static bool UseInJump = true;
        public static int WaveCounter = 0;

        /* ----------------------------------------------------------------------------- */
        // Singleton accessor methods

        private static GameplayObjects _instance = null;

        /// <summary>
        /// The shield mesh is created in Initialise and set straight onto the shield template's
        /// renderer, instead of going through a GraphicsInstance like the other spawnable models.
        /// </summary>
        private ShieldModel _shieldModel;

        /// <summary>
        /// There is one shared instanced-model holder per spawnable type. Each is wrapped by an
        /// InstanceModel in its template's renderer, and it is registered on a scene as a named
        /// component the first time that type is spawned there.
        /// </summary>
        private GraphicsInstance _asteroidInstance;
        private GraphicsInstance _brokenCockpitInstance;
        private GraphicsInstance _brokenEngineInstance;
        private GraphicsInstance _brokenFuselageInstance;
        private GraphicsInstance _brokenWingInstance;
        private GraphicsInstance _enemyBoltInstance;
        private GraphicsInstance _enemyDroneInstance;
        private GraphicsInstance _friendlyBoltInstance;
        private GraphicsInstance _friendlyMissileInstance;
        private GraphicsInstance _mineInstance;

        /// <summary>
        /// These template entities are built by Initialise. Spawn methods never put a template into
        /// a scene; they add a Clone and then attach per-clone colliders with callbacks and AI, so
        /// those parts are not carried on the templates.
        /// </summary>
        private Entity _asteroidEntity;
        private Entity _brokenCockpitTemplate;
        private Entity _brokenEngineTemplate;
        private Entity _brokenWingTemplate;
        private Entity _brokenFuselageTemplate;
        /// <summary>
        /// The camera template holds only a CameraComponent.
        /// </summary>
        private Entity _cameraEntity;
        private Entity _enemyBoltTemplate;
        private Entity _enemyDroneTemplate;
        private Entity _friendlyBoltTemplate;
        private Entity _friendlyMissileTemplate;
        /// <summary>
        /// The fighter template is cloned by both AddHumanFighterToScene and
        /// AddPlayerHumanFighterToScene, and only the latter attaches ammunition, AI, colliders and
        /// a shield.
        /// </summary>
        private Entity _humanFighterEntity;
        private Entity _mineTemplate;
        private Entity _shieldTemplate;
        private Entity _waypointTemplate;

        /// <summary>
        /// Adds the entity representing an asteroid to the scene provided.
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public static Entity AddAsteroidToScene(Scene scene)
        {
            // The key check keeps a single registration of the shared asteroid instance per scene,
            // however many asteroids are spawned. Every spawn method that uses an instanced model
            // follows the same pattern with its own key.
            if (!scene.ContainsComponent("AsteroidInstance"))
            {
                scene.AddComponent("AsteroidInstance", _instance._asteroidInstance);
            }

            // The clone receives a new static sphere collider whose callback starts the explosion,
            // and the collider is attached before the entity enters the scene.
            Entity entity = _instance._asteroidEntity.Clone();
            _instance.AddAsteroidCollider(entity);
            scene.AddEntity(entity);

            return entity;
        }

        /// <summary>
        /// Inserts the entity representing a broken cockpit object of enemy fighter carrier to the scene provided.
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public static Entity AddBrokenCockpitToScene(Scene scene)
        {
            // The four broken-part spawners differ only in their registration key and template,
            // and all four attach AddBrokenFighterCollider.
            if (!scene.ContainsComponent("Broken_Cockpit"))
            {
                scene.AddComponent("Broken_Cockpit", _instance._brokenCockpitInstance);
            }

            Entity entity = _instance._brokenCockpitTemplate.Clone();
            _instance.AddBrokenFighterCollider(entity);
            scene.AddEntity(entity);

            return entity;
        }

        /// <summary>
        /// Adds the broken engine object of an enemy fighter carrier to the scene provided.
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public static Entity AddBrokenEngineToScene(Scene scene)
        {
            if (!scene.ContainsComponent("Broken_Engine"))
            {
                scene.AddComponent("Broken_Engine", _instance._brokenEngineInstance);
            }

            // All broken-part templates share the name Broken, so a name check cannot tell an
            // engine from a wing or a cockpit.
            Entity entity = _instance._brokenEngineTemplate.Clone();
            _instance.AddBrokenFighterCollider(entity);
            scene.AddEntity(entity);

            return entity;
        }

        /// <summary>
        /// Adds the broken fuselage object of an enemy fighter carrier to the scene provided.
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public static Entity AddBrokenFuselageToScene(Scene scene)
        {
            if (!scene.ContainsComponent("Broken_Fuselage"))
            {
                scene.AddComponent("Broken_Fuselage", _instance._brokenFuselageInstance);
            }

            Entity entity = _instance._brokenFuselageTemplate.Clone();
            _instance.AddBrokenFighterCollider(entity);
            scene.AddEntity(entity);

            return entity;
        }

        /// <summary>
        /// Add the broken wing object of an enemy fighter carrier to the scene provided.
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public static Entity AddBrokenWingToScene(Scene scene)
        {
            if (!scene.ContainsComponent("Broken_Wing"))
            {
                scene.AddComponent("Broken_Wing", _instance._brokenWingInstance);
            }

            Entity entity = _instance._brokenWingTemplate.Clone();
            _instance.AddBrokenFighterCollider(entity);
            scene.AddEntity(entity);

            return entity;
        }

        /// <summary>
        /// Adds the entity representing a camera to the scene provided.
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public static Entity AddCameraToScene(Scene scene)
        {
            // The camera clone needs no graphics registration and no collider, so it goes straight
            // into the scene.
            Entity entity = _instance._cameraEntity.Clone();
            scene.AddEntity(entity);

            return entity;
        }
              
        /// <summary>
        /// Add the entity representing the particle effects to the scene provided.
        /// </summary>
        /// <param name="scene"></param>
        public static void AddEffectsToScene(Scene scene)
        {
            //Fire trail effect behind engine
            FireParticleEffect fire = new FireParticleEffect();
            // Each call builds new particle effect objects and registers them under fixed keys.
            // Explosion and Projectile Smoke Trail are the keys that the template delegates in
            // Initialise look up at run time, so a scene lacking them shows no explosions or
            // missile smoke.
            fire.Settings.MaxParticles = 200;
            fire.Settings.Duration = TimeSpan.FromSeconds(0.5);
            scene.AddComponent("Fire Trail", fire);

            //The explosion effect
            ExplosionParticleEffect explosion = new ExplosionParticleEffect();
            // The explosion and its smoke allow up to 10000 particles each. Every exploding object
            // in the scene adds particles to the same Explosion effect, so they all share this
            // cap.
            explosion.Settings.MaxParticles = 10000;

            ExplosionSmokeParticleEffect smoke = new ExplosionSmokeParticleEffect();
            smoke.Settings.MaxParticles = 10000;
            scene.AddComponent("Explosion", explosion);
            scene.AddComponent("Explosion Smoke", smoke);

            //Smoke trail effect behind projectiles
            SmokeParticleTrailEffect smokeTrail = new SmokeParticleTrailEffect();
            // The projectile trail uses a short 0.1-second particle duration with a cap of 500
            // particles, so the smoke fades quickly behind moving missiles.
            smokeTrail.Settings.Duration = TimeSpan.FromSeconds(0.1);
            smokeTrail.Settings.MaxParticles = 500;
            scene.AddComponent("Projectile Smoke Trail", smokeTrail);

            //The Jumping (blue smoke) effect added to the scene
            ExplosionParticleEffect jump = new ExplosionParticleEffect();
            // The jump effect reuses the explosion effect type with blue colours, 200 particles
            // and a 3-second duration, and is registered as Jump Effect.
            jump.Settings.MaxColor = Color.Blue;
            jump.Settings.MinColor = Color.BlueViolet;
            jump.Settings.MaxParticles = 200;
            jump.Settings.Duration = TimeSpan.FromSeconds(3);
            scene.AddComponent("Jump Effect", jump);
        }

        /// <summary>
        /// Add the entity representing a single enemy bolt to the scene and binds the movement and lifetime AI to the entity.
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public static Entity AddEnemyBoltToScene(Scene scene)
        {
            // Enemy bolts are spawned one at a time, unlike the player's pooled bolts. Each clone
            // gets its own movement and timeout AI with the shared bolt speed and lifetime.
            if (!scene.ContainsComponent("Enemy_Bolt"))
            {
                scene.AddComponent("Enemy_Bolt", _instance._enemyBoltInstance);
            }

            Entity entity = _instance._enemyBoltTemplate.Clone();
            // The enemy bolt template is disabled and hidden, so the returned bolt stays dormant
            // until the caller enables it and makes it visible.
            _instance.AddBoltAI(entity);
            scene.AddEntity(entity);

            return entity;
        }

        /// <summary>
        /// Add the entity representing an enemy drone to the scene provided and bind an AICore with the EnemyDroneDecisionTree.
        /// </summary>
        /// <param name="scene"></param>
        /// <param name="targets"></param>
        /// <param name="allies"></param>
        /// <param name="boltPool"></param>
        /// <returns></returns>
        public static Entity AddEnemyDroneToScene(Scene scene, Entity[] targets, ref Entity[] allies, Entity[] boltPool, ref Entity[] obstacles)
        {
            if (!scene.ContainsComponent("Enemy_Drone"))
            {
                scene.AddComponent("Enemy_Drone", _instance._enemyDroneInstance);
            }

            Entity entity = _instance._enemyDroneTemplate.Clone();
            // allies and obstacles are passed by ref into the decision tree, so the tree holds the
            // caller's array variables rather than copies taken at this moment.
            _instance.AddDroneAICore(entity, targets, ref allies, boltPool, ref obstacles, GameplayObjects._ENEMY_DRONE_SPEED);
            // AI is attached before the collider. The collider's callback later enables the
            // drone's explosion component and plays the explosion sound at the drone's position.
            _instance.AddDroneCollider(entity);
            scene.AddEntity(entity);

            return entity;
        }

        /// <summary>
        /// Same as AddEnemyDroneToScene but with increased speed, hence the separate function rather than adding a 'float' parameter.
        /// </summary>
        /// <param name="scene"></param>
        /// <param name="targets"></param>
        /// <param name="allies"></param>
        /// <param name="boltPool"></param>
        /// <param name="obstacles"></param>
        /// <returns></returns>
        public static Entity AddFastEnemyDroneToScene(Scene scene, Entity[] targets, ref Entity[] allies, Entity[] boltPool, ref Entity[] obstacles)
        {
            // This matches AddEnemyDroneToScene in every step except the speed handed to the
            // decision tree.
            if (!scene.ContainsComponent("Enemy_Drone"))
            {
                scene.AddComponent("Enemy_Drone", _instance._enemyDroneInstance);
            }

            Entity entity = _instance._enemyDroneTemplate.Clone();
                   
            // The speed here is 20 × 1.1 = 22, against 20 for a normal drone. It is derived from
            // the carrier speed constant, so changing _ENEMY_CARRIER_SPEED also changes fast
            // drones.
            _instance.AddDroneAICore(entity, targets, ref allies, boltPool, ref obstacles, _ENEMY_CARRIER_SPEED * 1.1f);
            _instance.AddDroneCollider(entity);
            scene.AddEntity(entity);

            return entity;
        }

        /// <summary>
        /// Add the entity representing the player's fighter to the scene provided.
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public static Entity AddHumanFighterToScene(Scene scene)
        {
            // The clone keeps only the renderer set in Initialise. It gets no ammunition, AI or
            // collider, unlike the clone made in AddPlayerHumanFighterToScene.
            Entity entity = _instance._humanFighterEntity.Clone();
            scene.AddEntity(entity);
         
            return entity;
        }

        /// <summary>
        /// Adds the entity representing a mine fire from the enemy drone to the scene provided.
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public static Entity AddMineToScene(Scene scene)
        {
            // Mines register their shared instance under Mine_Instance.
            if (!scene.ContainsComponent("Mine_Instance"))
            {
                scene.AddComponent("Mine_Instance", _instance._mineInstance);
            }

            Entity entity = _instance._mineTemplate.Clone();
            // The mine collider is static and scaled to 10, and its callback fires on contact with
            // any collider, not only projectiles.
            _instance.AddMineCollider(entity);
            scene.AddEntity(entity);

            return entity;
        }

        /// <summary>
        /// Adds the player's fighter to the scene provided along with its ammunition, collider and behaviours.
        /// </summary>
        /// <param name="scene"></param>
        /// <param name="controllingPlayer"></param>
        /// <param name="cameraEntity"></param>
        /// <returns></returns>
        public static Entity AddPlayerHumanFighterToScene(Scene scene, PlayerIndex controllingPlayer, Entity cameraEntity)
        {           
            // Friendly_Bolt is registered before the pool is cloned, so all 40 pooled bolts share
            // one instance registration.
            if (!scene.ContainsComponent("Friendly_Bolt"))
            {
                scene.AddComponent("Friendly_Bolt", _instance._friendlyBoltInstance);
            }
            
            //Load the pool of ammunition for the player fighter object
            Entity[] friendlyBolts = new Entity[GameplayObjects._PLAYER_BOLT_COUNT];            
            // Each of the 40 bolts gets its own movement and timeout AI and is placed in the scene
            // at once. The template makes them disabled and hidden, so the pool exists from the
            // start but stays dormant until enabled.
            for (int i = 0; i < friendlyBolts.Length; i++)
            {
                friendlyBolts[i] = _instance._friendlyBoltTemplate.Clone();
                _instance.AddBoltAI(friendlyBolts[i]);
                scene.AddEntity(friendlyBolts[i]);
            }

            if (!scene.ContainsComponent("Friendly_Missile"))
            {
                scene.AddComponent("Friendly_Missile", _instance._friendlyMissileInstance);
            }

            //Load the pool of missiles for the player fighter object
            Entity[] friendlyMissiles = new Entity[GameplayObjects._PLAYER_MISSILE_COUNT];
            // Every missile is cloned before any AI is attached. Each missile behaviour receives
            // the whole array for avoidance, so this order makes sure the array is fully filled
            // when each behaviour is constructed.
            for (int i = 0; i < friendlyMissiles.Length; i++)
            {
                friendlyMissiles[i] = _instance._friendlyMissileTemplate.Clone();
            }

            for (int i = 0; i < friendlyMissiles.Length; i++)
            {
                // With 6 missiles, every behaviour receives the same array, which holds that
                // missile and the other five.
                _instance.AddMissileAI(friendlyMissiles[i], ref friendlyMissiles);
                scene.AddEntity(friendlyMissiles[i]);
            }

            //Load the player's fighter object and its AI, ready to load into the scene
            Entity entity = _instance._humanFighterEntity.Clone();
            // AddPlayerAI receives the same bolt and missile arrays whose entities were just added
            // to the scene, so the weapon behaviours work on those existing entities.
            _instance.AddPlayerAI(entity, friendlyBolts, friendlyMissiles, cameraEntity, controllingPlayer);
            _instance.AddPlayerCollider(entity);
            
            //Load the player's shield object and its collider
            Entity shield = _instance._shieldTemplate.Clone();
            // The shield is a separate entity whose AI tracks the fighter clone. It has its own
            // sphere collider, apart from the fighter's composite collider. The shield is added to
            // the scene before the fighter, and only the fighter is returned.
            _instance.AddShieldAICore(shield, entity);
            _instance.AddPlayerShieldCollider(shield);

            //Insert the player objects into the scene
            scene.AddEntity(shield);
            scene.AddEntity(entity);

            return entity;
        }

        /// <summary>
        /// Load a single waypoint into the scene provided; its collider is returned through the out variable.
        /// </summary>
        /// <param name="scene"></param>
        /// <param name="collider"></param>
        /// <returns></returns>
        public static Entity AddWaypointToScene(Scene scene, out Collider collider)
        {
            // No callbacks are attached to the waypoint collider here. It is handed back through
            // the out parameter so the caller can subscribe to it.
            Entity entity = _instance._waypointTemplate.Clone();
            collider = _instance.AddWaypointCollider(entity);
            scene.AddEntity(entity);

            return entity;
        }

        /// <summary>
        /// Initialise the gameplay instance with all the objects/entities required to play the game.
        /// </summary>
        public static void Initialise()
        {
            // Repeat calls return at once and keep the first set of templates. Every spawn method
            // dereferences _instance, so this method must have run before any of them.
            if (_instance != null)
                return;

            _instance = new GameplayObjects();

            // All content is loaded through the scene manager's shared ContentManager.
            ContentManager content = SceneManager.ContentManager;

            //Load all the default shader effects
            Effect instancedModel = content.Load<Effect>("Effects\\InstancedModel");

            // The overlay effect is cloned before its OverlayTexture is set, so the drone glow
            // texture goes onto a separate effect object. The cruiser copy below gets its own
            // texture in the same way.
            Effect fake_VR_Model = content.Load<Effect>("Effects\\OverlayInstancedModel").Clone();
            fake_VR_Model.Parameters["OverlayTexture"].SetValue(content.Load<Texture2D>("Textures\\Drone_glow"));
            
            
            Effect fake_VR_CruiserModel = content.Load<Effect>("Effects\\OverlayInstancedModel").Clone();
            fake_VR_CruiserModel.Parameters["OverlayTexture"].SetValue(content.Load<Texture2D>("Textures\\Enemy_Cruiser_Glow"));

            // The base lighting effects are cloned here and cloned again for every
            // GraphicsInstance below. As a result, each instanced model owns an effect whose
            // parameters can change without touching the others.
            Effect instanceAmbiantLighting = content.Load<Effect>("Effects\\InstanceAmbiantLighting").Clone();
            Effect boltInstanceAmbiantLighting = content.Load<Effect>("Effects\\BoltInstanceAmbiantLighting").Clone();

            //Load the models needed by the game
            Model enemyBolt = content.Load<Model>("Models\\EnemyBolt");
            Model mine = content.Load<Model>("Models\\Mine");
            Model playerBolt = content.Load<Model>("Models\\PlayerBolt");
            
            // The shield model is constructed directly rather than loaded through the content
            // manager.
            _instance._shieldModel = new ShieldModel();

            //Create the instanced model objects
            _instance._asteroidInstance = new GraphicsInstance(content.Load<Model>("Models\\Asteroid"));
            // Each GraphicsInstance wraps one loaded model. Most get the ambient-lighting effect,
            // friendly bolts get the bolt lighting effect, and enemy drones get the glow overlay
            // effect.
            _instance._asteroidInstance.SetEffect(instanceAmbiantLighting.Clone());

            _instance._brokenCockpitInstance = new GraphicsInstance(content.Load<Model>("Models\\broken_cockpit"));
            _instance._brokenCockpitInstance.SetEffect(instanceAmbiantLighting.Clone());

            _instance._brokenEngineInstance = new GraphicsInstance(content.Load<Model>("Models\\broken_engine"));
            _instance._brokenEngineInstance.SetEffect(instanceAmbiantLighting.Clone());

            _instance._brokenFuselageInstance = new GraphicsInstance(content.Load<Model>("Models\\broken_fuselage"));
            _instance._brokenFuselageInstance.SetEffect(instanceAmbiantLighting.Clone());

            _instance._brokenWingInstance = new GraphicsInstance(content.Load<Model>("Models\\broken_wing"));
            _instance._brokenWingInstance.SetEffect(instanceAmbiantLighting.Clone());

            _instance._enemyBoltInstance = new GraphicsInstance(enemyBolt);
            _instance._enemyBoltInstance.SetEffect(instanceAmbiantLighting.Clone());

            _instance._enemyDroneInstance = new GraphicsInstance(content.Load<Model>("Models\\Enemy_Drone"));
            _instance._enemyDroneInstance.SetEffect(fake_VR_Model.Clone());

            _instance._friendlyBoltInstance = new GraphicsInstance(playerBolt);
            _instance._friendlyBoltInstance.SetEffect(boltInstanceAmbiantLighting.Clone());

            _instance._mineInstance = new GraphicsInstance(mine);
            _instance._mineInstance.SetEffect(instanceAmbiantLighting.Clone());

            _instance._friendlyMissileInstance = new GraphicsInstance(content.Load<Model>("Models\\Torpedo"));
            _instance._friendlyMissileInstance.SetEffect(instanceAmbiantLighting.Clone());
            
            //Create the template entities to clone
            //The asteroid template
            _instance._asteroidEntity = new Entity();
            // The asteroid template is drawn through the shared asteroid instance and scaled to
            // 100.
            _instance._asteroidEntity.Name = "Asteroid";
            ModelRenderer asteroidInstanceRenderer = new ModelRenderer();
            asteroidInstanceRenderer.Set(new InstanceModel(_instance._asteroidInstance));
            _instance._asteroidEntity.Transform.Scale = new Vector3(100.0f);
            _instance._asteroidEntity.Add(asteroidInstanceRenderer);

            //Add the explosion effect component            
            ParticleEffectComponent asteroidExplosion = new ParticleEffectComponent(delegate(Entity owner, float elapsed, Vector3 position, Vector3 velocity)
            {
                // The effect is looked up through owner.Scene at run time, so one template delegate
                // works in whichever scene the clone lives in. A scene without "Explosion" gets no
                // particles, but the component still times out.
                ParticleEffect explosion = SceneManager.GetScene(owner.Scene).GetComponent("Explosion") as ParticleEffect;
                if (explosion != null)
                {
                    explosion.AddParticle(position, Vector3.Zero);
                }

                if (elapsed > 1.0f)
                {
                    owner.Enabled = false;
                }
            });
            // The explosion component starts disabled on the template. The asteroid collider
            // enables it on the clone when hit, and the delegate then runs until elapsed passes
            // 1.0, at which point it disables the whole asteroid.
            asteroidExplosion.Enabled = false;
            _instance._asteroidEntity.Add(asteroidExplosion);
           

            //The broken components of a damaged enemy fighter
            _instance._brokenCockpitTemplate = new Entity();
            // All four broken-part templates use the name Broken and scale 10, and each carries
            // the same disabled explosion component as the asteroid.
            _instance._brokenCockpitTemplate.Name = "Broken";
            _instance._brokenCockpitTemplate.Transform.Scale = new Vector3(10.0f);
            
            ModelRenderer brokenCockpitRenderer = new ModelRenderer();
            brokenCockpitRenderer.Set(new InstanceModel(_instance._brokenCockpitInstance));
            _instance._brokenCockpitTemplate.Add(brokenCockpitRenderer);

            ParticleEffectComponent cockpitExplosion = new ParticleEffectComponent(delegate(Entity owner, float elapsed, Vector3 position, Vector3 velocity)
            {
                ParticleEffect explosion = SceneManager.GetScene(owner.Scene).GetComponent("Explosion") as ParticleEffect;
                if (explosion != null)
                {
                    explosion.AddParticle(position, Vector3.Zero);
                }

                if (elapsed > 1.0f)
                {
                    owner.Enabled = false;
                }
            });
            // This component stays off until AddBrokenFighterCollider's callback enables it. The
            // same holds for the engine, fuselage and wing components below.
            cockpitExplosion.Enabled = false;
            _instance._brokenCockpitTemplate.Add(cockpitExplosion);


            _instance._brokenEngineTemplate = new Entity();
            _instance._brokenEngineTemplate.Name = "Broken";
            _instance._brokenEngineTemplate.Transform.Scale = new Vector3(10.0f);
            
            ModelRenderer brokenEngineRenderer = new ModelRenderer();
            brokenEngineRenderer.Set(new InstanceModel(_instance._brokenEngineInstance));
            _instance._brokenEngineTemplate.Add(brokenEngineRenderer);

            ParticleEffectComponent engineExplosion = new ParticleEffectComponent(delegate(Entity owner, float elapsed, Vector3 position, Vector3 velocity)
            {
                ParticleEffect explosion = SceneManager.GetScene(owner.Scene).GetComponent("Explosion") as ParticleEffect;
                if (explosion != null)
                {
                    explosion.AddParticle(position, Vector3.Zero);
                }

                if (elapsed > 1.0f)
                {
                    owner.Enabled = false;
                }
            });
            engineExplosion.Enabled = false;
            _instance._brokenEngineTemplate.Add(engineExplosion);


            _instance._brokenFuselageTemplate = new Entity();
            _instance._brokenFuselageTemplate.Name = "Broken";
            _instance._brokenFuselageTemplate.Transform.Scale = new Vector3(10.0f);
            
            ModelRenderer brokenFuselageRenderer = new ModelRenderer();
            brokenFuselageRenderer.Set(new InstanceModel(_instance._brokenFuselageInstance));
            _instance._brokenFuselageTemplate.Add(brokenFuselageRenderer);

            ParticleEffectComponent fuselageExplosion = new ParticleEffectComponent(delegate(Entity owner, float elapsed, Vector3 position, Vector3 velocity)
            {
                ParticleEffect explosion = SceneManager.GetScene(owner.Scene).GetComponent("Explosion") as ParticleEffect;
                if (explosion != null)
                {
                    explosion.AddParticle(position, Vector3.Zero);
                }

                if (elapsed > 1.0f)
                {
                    owner.Enabled = false;
                }
            });
            fuselageExplosion.Enabled = false;
            _instance._brokenFuselageTemplate.Add(fuselageExplosion);


            _instance._brokenWingTemplate = new Entity();
            _instance._brokenWingTemplate.Name = "Broken";
            _instance._brokenWingTemplate.Transform.Scale = new Vector3(10.0f);
            
            ModelRenderer brokenWingRenderer = new ModelRenderer();
            brokenWingRenderer.Set(new InstanceModel(_instance._brokenWingInstance));
            _instance._brokenWingTemplate.Add(brokenWingRenderer);

            ParticleEffectComponent wingExplosion = new ParticleEffectComponent(delegate(Entity owner, float elapsed, Vector3 position, Vector3 velocity)
            {
                ParticleEffect explosion = SceneManager.GetScene(owner.Scene).GetComponent("Explosion") as ParticleEffect;
                if (explosion != null)
                {
                    explosion.AddParticle(position, Vector3.Zero);
                }

                if (elapsed > 1.0f)
                {
                    owner.Enabled = false;
                }
            });
            wingExplosion.Enabled = false;
            _instance._brokenWingTemplate.Add(wingExplosion);


            //The camera template
            _instance._cameraEntity = new Entity();
            // The camera template carries no renderer or collider, only the camera component.
            _instance._cameraEntity.Name = "Camera";
            CameraComponent cameraComponent = new CameraComponent();
            _instance._cameraEntity.Add(cameraComponent);
                        
            //The enemy bolt template
            _instance._enemyBoltTemplate = new Entity();
            _instance._enemyBoltTemplate.Name = "Bolt";
            // Enemy bolts are scaled to 0.5 and start disabled and hidden, so every clone is
            // dormant when it is spawned.
            _instance._enemyBoltTemplate.Transform.Scale = new Vector3(0.5f);
            _instance._enemyBoltTemplate.Enabled = false;
            _instance._enemyBoltTemplate.Visible = false;

            ModelRenderer enemyBoltRenderer = new ModelRenderer();
            enemyBoltRenderer.Set(new InstanceModel(_instance._enemyBoltInstance));            
            _instance._enemyBoltTemplate.Add(enemyBoltRenderer);


            // The enemy bolt collider is built into the template with no callbacks and tagged
            // Enemy. Other objects' callbacks react to it through the bolt's name, Bolt.
            SphereCollider enemyBoltCollider = new SphereCollider();
            enemyBoltCollider.Transform.Scale = new Vector3(0.5f);
            enemyBoltCollider.Tag = IFFTag.Enemy;
            _instance._enemyBoltTemplate.Add(enemyBoltCollider);
                            
            
            //Enemy drone template
            _instance._enemyDroneTemplate = new Entity();
            // The drone template carries a renderer and an explosion component but no collider.
            // AddDroneCollider adds the collider to each clone.
            _instance._enemyDroneTemplate.Transform.Scale = new Vector3(5.0f);
            _instance._enemyDroneTemplate.Name = "Drone";

            ModelRenderer enemyDroneRenderer = new ModelRenderer();
            enemyDroneRenderer.Set(new InstanceModel(_instance._enemyDroneInstance));
            _instance._enemyDroneTemplate.Add(enemyDroneRenderer);
                        
            ParticleEffectComponent droneExplosion = new ParticleEffectComponent(delegate(Entity owner, float elapsed, Vector3 position, Vector3 velocity)
            {
                ParticleEffect explosion = SceneManager.GetScene(owner.Scene).GetComponent("Explosion") as ParticleEffect;
                if (explosion != null)
                {
                    explosion.AddParticle(position, Vector3.Zero);
                }

                if (elapsed > 1.0f)
                {
                    owner.Enabled = false;
                }
            });
            // AddDroneCollider's callback enables this component on any contact that is not a
            // waypoint.
            droneExplosion.Enabled = false;
            _instance._enemyDroneTemplate.Add(droneExplosion);
                        
            
            //The player's fighter blots template
            _instance._friendlyBoltTemplate = new Entity();
            // Friendly bolts share the name Bolt with enemy bolts, so every Bolt name check treats
            // both sides the same way.
            _instance._friendlyBoltTemplate.Name = "Bolt";
            _instance._friendlyBoltTemplate.Transform.Scale = new Vector3(0.5f);
            _instance._friendlyBoltTemplate.Enabled = false;
            _instance._friendlyBoltTemplate.Visible = false;

            ModelRenderer friendlyBoltRenderer = new ModelRenderer();
            friendlyBoltRenderer.Set(new InstanceModel(_instance._friendlyBoltInstance));
            _instance._friendlyBoltTemplate.Add(friendlyBoltRenderer);


            SphereCollider friendlyBoltCollider = new SphereCollider();
            // The friendly bolt collider is scaled to 3, against 0.5 for enemy bolts, on templates
            // that share the same 0.5 entity scale.
            friendlyBoltCollider.Transform.Scale = new Vector3(3);
            friendlyBoltCollider.Tag = IFFTag.Friendly;
            _instance._friendlyBoltTemplate.Add(friendlyBoltCollider);
            
           
            //The player's fighter missile template
            _instance._friendlyMissileTemplate = new Entity();
            // The name is exactly Missile. The asteroid, broken-part and mine callbacks compare it
            // with Equals, while the drone callback uses Contains.
            _instance._friendlyMissileTemplate.Name = "Missile";
            _instance._friendlyMissileTemplate.Transform.Scale = new Vector3(5f);
            // The centre is offset by (0, -0.5, 1) from the entity position.
            _instance._friendlyMissileTemplate.Transform.Centre = new Vector3(0.0f, -0.5f, 1.0f);
            // Missiles start disabled, but unlike bolts their Visible flag is not changed here.
            _instance._friendlyMissileTemplate.Enabled = false;
            

            ModelRenderer missileRenderer = new ModelRenderer();
            missileRenderer.Set(new InstanceModel(_instance._friendlyMissileInstance));
            _instance._friendlyMissileTemplate.Add(missileRenderer);


            // The missile collider is tagged Friendly and scaled to 0.5.
            SphereCollider missileCollider = new SphereCollider();            
            missileCollider.Tag = IFFTag.Friendly;
            missileCollider.Transform.Scale = new Vector3(0.5f);
            _instance._friendlyMissileTemplate.Add(missileCollider);


            // The smoke trail emits at position with velocity -velocity, so particles stream
            // backwards from the missile's motion. It has no time limit and runs as long as it is
            // enabled.
            ParticleEffectComponent missileSmokeTrail = new ParticleEffectComponent(delegate(Entity owner, float elapsed, Vector3 position, Vector3 velocity)
            {
                ParticleEffect smoke = SceneManager.GetScene(owner.Scene).GetComponent("Projectile Smoke Trail") as ParticleEffect;
                if (smoke != null)
                {
                    smoke.AddParticle(position, -velocity);
                }
            });
            // The smoke trail starts disabled, like the explosion components on the other
            // templates.
            missileSmokeTrail.Enabled = false;
            _instance._friendlyMissileTemplate.Add(missileSmokeTrail);
            
            
            //The Player's fighter template
            _instance._humanFighterEntity = new Entity();
            // The fighter template is scaled to 5 and named Player. The drone collider's sound
            // code relies on that name to find a listener position.
            _instance._humanFighterEntity.Transform.Scale = new Vector3(5);
            _instance._humanFighterEntity.Name = "Player";
            
            ModelRenderer humanFighterRenderer = new ModelRenderer();
            // Unlike the other objects, the fighter is drawn through a CustomModel loaded by path
            // with the plain AmbiantLighting effect, not through a shared GraphicsInstance.
            CustomModel humanShip = new CustomModel("Models\\Human_Fighter");
            humanShip.SetModelEffect(content.Load<Effect>("Effects\\AmbiantLighting"), true);
            humanFighterRenderer.Set(humanShip);
            _instance._humanFighterEntity.Add(humanFighterRenderer);
            
            
            //The mines template
            _instance._mineTemplate = new Entity();
            // The mine template sets no scale, so the entity keeps its default. Only its collider
            // is enlarged, in AddMineCollider.
            _instance._mineTemplate.Name = "Mine";

            ModelRenderer mineRenderer = new ModelRenderer();
            InstanceModel mineModel = new InstanceModel(_instance._mineInstance);
            mineRenderer.Set(mineModel);
            _instance._mineTemplate.Add(mineRenderer);


            ParticleEffectComponent mineExplosion = new ParticleEffectComponent(delegate(Entity owner, float elapsed, Vector3 position, Vector3 velocity)
            {
                ParticleEffect explosion = SceneManager.GetScene(owner.Scene).GetComponent("Explosion") as ParticleEffect;
                if (explosion != null)
                {
                    explosion.AddParticle(position, Vector3.Zero);
                }

                if (elapsed > 1.0f)
                {
                    owner.Enabled = false;
                }
            });
            // This uses the same disabled explosion delegate as the other templates, and
            // AddMineCollider's callback switches it on.
            mineExplosion.Enabled = false;
            _instance._mineTemplate.Add(mineExplosion);

            //Create a player shield template
            _instance._shieldTemplate = new Entity();
            // The shield template uses one renderer for the ShieldModel, with its own transform
            // scaled to 7.5. This matches the 7.5 scale of the collider added in
            // AddPlayerShieldCollider.
            _instance._shieldTemplate.Name = "Shield";
            ModelRenderer shieldRenderer = new ModelRenderer();
            shieldRenderer.Enabled = true;
            shieldRenderer.Transform.Scale = new Vector3(7.5f);
            shieldRenderer.Transform.Rotation = new Vector3(0.0f, 0.0f, 0.0f);
            shieldRenderer.Set(_instance._shieldModel);
            _instance._shieldTemplate.Add(shieldRenderer);


            //The waypoint template
            _instance._waypointTemplate = new Entity();
            // The waypoint entity is scaled to 10, its renderer is scaled to 5, and its model is
            // set by path instead of through an instance.
            _instance._waypointTemplate.Name = "Waypoint";
            _instance._waypointTemplate.Transform.Scale = new Vector3(10.0f);
            ModelRenderer waypointModel = new ModelRenderer();
            waypointModel.Transform.Scale = new Vector3(5.0f);
            waypointModel.Set("Models\\waypoint");            
            _instance._waypointTemplate.Add(waypointModel);
        }

        /* ----------------------------------------------------------------------------- */
        // Behaviours

        /// <summary>
        /// Adds collider responsible for destroying Asteroid upon projectile collision
        /// </summary>
        /// <param name="asteroidEntity"></param>
        /// <returns></returns>
        private Collider AddAsteroidCollider(Entity asteroidEntity)
        {
            // The asteroid collider is static, scaled to 0.25 and tagged Environment further down.
            SphereCollider collider = new SphereCollider();
            collider.Transform.Scale = new Vector3(0.25f);
            collider.Static = true;

            collider.OnCollisionEnter += delegate(Collider thisCollider, Collider otherCollider)
            {
                //Fire the explosion effect
                ParticleEffectComponent pe =
                    thisCollider.Parent["ParticleEffectComponent"] as ParticleEffectComponent;
                 
                // When there is an explosion component, the asteroid is only hidden, and the
                // component's delegate disables it once elapsed passes 1.0. Without one, the
                // asteroid is disabled and hidden at once.
                if (pe != null)
                {
                    pe.Enabled = true;
                    thisCollider.Parent.Visible = false;
                }
                else
                {
                    thisCollider.Parent.Enabled = false;
                    thisCollider.Parent.Visible = false;
                }

                // Any mine or bolt, from either side, that touches the asteroid is disabled and
                // hidden. Contains is used here, so any name containing Mine or Bolt matches.
                if (otherCollider.Parent.Name.Contains("Mine") || otherCollider.Parent.Name.Contains("Bolt"))
                {
                    otherCollider.Parent.Enabled = false;
                    otherCollider.Parent.Visible = false;
                }
                else if (otherCollider.Parent.Name.Equals("Missile"))
                {
                    // A missile is reset by clearing its fired behaviour's Elapsed and Target and
                    // is then disabled and hidden. If the missile has no AICore or no Main
                    // Behaviour of that type, it stays active.
                    AICore other = otherCollider.Parent["AICore"] as AICore;
                    if (other != null)
                    {
                        MissileFiredBehaviour firedBehaviour = other["Main Behaviour"] as MissileFiredBehaviour;
                        if (firedBehaviour != null)
                        {
                            firedBehaviour.Elapsed = 0.0f;
                            firedBehaviour.Target = null;
                            otherCollider.Parent.Enabled = false;
                            otherCollider.Parent.Visible = false;
                        }
                    }
                }                
            };

            // The asteroid is tagged Environment, separate from the Friendly and Enemy tags on
            // ships and projectiles.
            collider.Tag = IFFTag.Environment;

            asteroidEntity.Add(collider);

            return collider;
        }

        /// <summary>
        /// Adds the behaviours that move the bolt objects at bolt speed and disable them once their lifetime has passed.
        /// </summary>
        /// <param name="boltEntity"></param>
        /// <returns></returns>
        private AICore AddBoltAI(Entity boltEntity)
        {
            // This adds movement at speed 100 and a timeout of 2.0 under fixed names. The same
            // method serves both the pooled player bolts and single enemy bolts.
            AICore ai = new AICore();            
            ai.AddBehaviour("Movement", new MovementBehaviour(GameplayObjects._BOLT_SPEED));
            ai.AddBehaviour("LifeTime", new ProjectileTimeout(GameplayObjects._BOLT_LIFETIME));
            boltEntity.Add(ai);

            return ai;
        }

        /// <summary>
        /// Adds the collider responsible for notifying the projectile missiles when to detonate upon a solid object collision.
        /// </summary>
        /// <param name="brokenEntity"></param>
        /// <returns></returns>
        private SphereCollider AddBrokenFighterCollider(Entity brokenEntity)
        {
            // This collider works like the asteroid collider but keeps the default scale. A part
            // without an explosion component stays enabled and visible after a hit.
            SphereCollider collider = new SphereCollider();
            collider.Static = true;

            collider.OnCollisionEnter += delegate(Collider thisCollider, Collider otherCollider)
            {
                ParticleEffectComponent pe =
                    thisCollider.Parent["ParticleEffectComponent"] as ParticleEffectComponent;

                if (pe != null)
                {
                    pe.Enabled = true;
                    thisCollider.Parent.Visible = false;
                }

                // It uses the same name rules as the asteroid: mines and bolts are disabled, and a
                // missile is reset through its Main Behaviour before being disabled.
                if (otherCollider.Parent.Name.Contains("Mine") || otherCollider.Parent.Name.Contains("Bolt"))
                {
                    otherCollider.Parent.Enabled = false;
                    otherCollider.Parent.Visible = false;
                }
                else if (otherCollider.Parent.Name.Equals("Missile"))
                {
                    AICore other = otherCollider.Parent["AICore"] as AICore;
                    if (other != null)
                    {
                        MissileFiredBehaviour firedBehaviour = other["Main Behaviour"] as MissileFiredBehaviour;
                        if (firedBehaviour != null)
                        {
                            firedBehaviour.Elapsed = 0.0f;
                            firedBehaviour.Target = null;
                            otherCollider.Parent.Enabled = false;
                            otherCollider.Parent.Visible = false;
                        }
                    }
                }           
            };

            collider.Tag = IFFTag.Environment;

            brokenEntity.Add(collider);

            return collider;
        }

        /// <summary>
        /// Add enemy drone AI decision tree driven by events used to indicate death or boundary collisions.
        /// </summary>
        /// <param name="droneEntity"></param>
        /// <param name="targets"></param>
        /// <param name="allies"></param>
        /// <param name="boltPool"></param>
        /// <returns></returns>
        private AICore AddDroneAICore(Entity droneEntity, Entity[] targets, ref Entity[] allies, Entity[] boltPool, ref Entity[] obstacles, float magnitude)
        {
            // The decision tree gets allies and obstacles by reference and the speed as magnitude.
            // OOB is the only behaviour added by name here.
            AICore ai = new AICore();
            ai.DecisionTree = new EnemyDroneDecisionTree(targets, ref allies, boltPool, ref obstacles, magnitude);

            OOBBehaviour oob = new OOBBehaviour();
            // When the drone leaves bounds, the handler finds the AICore of the entity that raised
            // the event, not the captured ai, and switches its tree to the Regroup state. A sender
            // that is not an Entity, or has no AICore, is ignored.
            oob.OutOfBoundsEvent += delegate(object sender, EventArgs e)
            {
                Entity entity = sender as Entity;
                if (entity != null)
                {
                    AICore ai2 = entity["AICore"] as AICore;
                    if (ai2 != null)
                    {
                        EnemyDroneDecisionTree decisionTree = ai2.DecisionTree as EnemyDroneDecisionTree;
                        decisionTree.State = EnemyState.Regroup;
                    }
                }
            };

            ai.AddBehaviour("OOB", oob);

            droneEntity.Add(ai);

            return ai;
        }

        /// <summary>
        /// Adds the collider to the drone providing all functions needed to collide with projectiles and other valid colliders
        /// </summary>
        /// <param name="droneEntity"></param>
        /// <returns></returns>
        private Collider AddDroneCollider(Entity droneEntity)
        {
            // The drone collider is not static and is tagged Enemy, and its callback runs on every
            // contact except waypoints.
            SphereCollider collider = new SphereCollider();
            collider.Tag = IFFTag.Enemy;

            collider.OnCollisionEnter += delegate(Collider thisCollider, Collider otherCollider)
            {
                // The callback returns immediately if either collider is null.
                if (thisCollider == null || otherCollider == null)
                    return;

                // Waypoints are skipped entirely, so a drone can pass through a waypoint volume
                // without exploding.
                if (otherCollider.Parent.Name.Contains("Waypoint"))
                {
                    return;
                }

                // Bolts from either side are used up on contact, because Contains matches the
                // shared name Bolt.
                if (otherCollider.Parent.Name.Contains("Bolt"))
                {
                    otherCollider.Parent.Enabled = false;
                    otherCollider.Parent.Visible = false;
                }
                else if (otherCollider.Parent.Name.Contains("Missile"))
                {
                    AICore ai = otherCollider.Parent["AICore"] as AICore;
                    if (ai != null)
                    {
                        MissileFiredBehaviour firedBehaviour = ai["Main Behaviour"] as MissileFiredBehaviour;
                        if (firedBehaviour != null)
                        {
                            firedBehaviour.Elapsed = 0.0f;
                            firedBehaviour.Target = null;
                            otherCollider.Parent.Enabled = false;
                            otherCollider.Parent.Visible = false;
                            // Only a missile hit removes the ProjectedSpriteRenderer component
                            // from the drone, and only after the missile has been reset and
                            // disabled.
                            thisCollider.Parent.Remove("ProjectedSpriteRenderer");
                        }
                    }
                }
                
                // Any non-waypoint contact, not only a projectile, sets off the drone's explosion.
                // The drone is hidden at the end of the callback, and the explosion delegate later
                // disables it.
                ParticleEffectComponent pe =
                    thisCollider.Parent["ParticleEffectComponent"] as ParticleEffectComponent;

                if (pe != null)
                {
                    pe.Enabled = true;
                }
                    

                // The explosion sound is positioned at the drone. The listener is placed at the
                // first entity named Player in the current scene, so that scene must hold one.
                AudioEmitter emitter = new AudioEmitter();
                emitter.Position = thisCollider.Parent.Transform.Position;

                AudioListener listener = new AudioListener();
                // Despite the variable name camera, this looks up the player's fighter entity by
                // name, not the camera entity.
                Entity camera = SceneManager.GetScene(SceneManager.CurrentScene).GetNamedEntity("Player")[0];
                listener.Position = camera.Transform.Position;                

                AudioManager.Play("Explosion", emitter, new AudioListener[] { listener });

                thisCollider.Parent.Visible = false;
            };
            
            droneEntity.Add(collider);

            return collider;
        }

        /// <summary>
        /// Add the mine collider allowing the bolts and missiles to detonate the mines
        /// </summary>
        /// <param name="mineEntity"></param>
        /// <returns></returns>
        private Collider AddMineCollider(Entity mineEntity)
        {
            // The mine collider is static, scaled to 10 and tagged Environment, which makes it
            // much larger than any bolt or missile collider.
            SphereCollider collider = new SphereCollider();
            collider.Transform.Scale = new Vector3(10);
            collider.Tag = IFFTag.Environment;
            collider.Static = true;

            collider.OnCollisionEnter += delegate (Collider thisCollider, Collider otherCollider)
            {

                ParticleEffectComponent pe =
                    thisCollider.Parent["ParticleEffectComponent"] as ParticleEffectComponent;

                if (pe != null)
                {
                    pe.Enabled = true;
                    thisCollider.Parent.Visible = false;
                }

                // The distant boom plays on every contact, before the other object is checked, and
                // it has no emitter or listener position, unlike the drone explosion sound.
                AudioManager.Play("Distant_Boom", 1.0f, 0.0f, 0.0f);


                // Bolts are disabled on contact. Unlike the asteroid and broken-part callbacks,
                // this one does not disable touching mines.
                if (otherCollider.Parent.Name.Contains("Bolt"))
                {
                    otherCollider.Parent.Enabled = false;
                    otherCollider.Parent.Visible = false;
                }
                else if (otherCollider.Parent.Name.Equals("Missile"))
                {
                    AICore other = otherCollider.Parent["AICore"] as AICore;
                    if (other != null)
                    {
                        MissileFiredBehaviour firedBehaviour = other["Main Behaviour"] as MissileFiredBehaviour;
                        if (firedBehaviour != null)
                        {
                            firedBehaviour.Elapsed = 0.0f;
                            firedBehaviour.Target = null;
                            otherCollider.Parent.Enabled = false;
                            otherCollider.Parent.Visible = false;
                        }
                    }
                }
            };

            mineEntity.Add(collider);

            return collider;
        }

        /// <summary>
        /// Add the artificial intelligence to the player's missile objects ensuring they avoid other missiles while chasing a target.
        /// </summary>
        /// <param name="missileEntity"></param>
        /// <param name="playerMissiles"></param>
        /// <returns></returns>
        private AICore AddMissileAI(Entity missileEntity, ref Entity[] playerMissiles)
        {
            // The missile behaviour is stored under Main Behaviour, which is the key every
            // collider callback uses to find it and reset Elapsed and Target.
            AICore ai = new AICore();
            ai.AddBehaviour("Main Behaviour", new MissileFiredBehaviour(GameplayObjects._MISSILE_SPEED, GameplayObjects._MISSILE_AVOID_DISTANCE, ref playerMissiles));
            missileEntity.Add(ai);

            return ai;
        }

        /// <summary>
        /// Create the artificial intelligence that processes the player's actions for movement and firing projectiles
        /// </summary>
        /// <param name="playerEntity"></param>
        /// <param name="playerBolts"></param>
        /// <param name="playerMissiles"></param>
        /// <param name="cameraEntity"></param>
        /// <param name="controllingPlayer"></param>
        /// <returns></returns>
        private AICore AddPlayerAI(Entity playerEntity, Entity[] playerBolts, Entity[] playerMissiles, Entity cameraEntity, PlayerIndex controllingPlayer)
        {
            // -------------- // AI Behaviors
            AICore ai = new AICore();
            // Movement runs at player speed 30, and the weapon behaviour receives both ammunition
            // pools built in AddPlayerHumanFighterToScene.
            ai.AddBehaviour("MovementBehaviour", new MovementBehaviour(GameplayObjects._PLAYER_SPEED));
            ai.AddBehaviour("WeaponBehaviour", new WeaponsControlBehaviour(controllingPlayer, playerBolts, playerMissiles));

            for (int i = 0; i < playerMissiles.Length; i++)
            {
                // Missiles get mounting offsets by index. With 6 missiles, Length / 2 = 3, so
                // indices 0–2 get (5, -0.1, 5) and indices 3–5 get (-5, -0.1, 5).
                ai.AddBehaviour("Missile " + i, new MissileReadyBehaviour(playerMissiles[i], i < playerMissiles.Length / 2 ? new Vector3(5, -0.1f, 5) : new Vector3(-5, -0.1f, 5)));
            }
                        
            //Controls for slow movement when outside of boundary
            OOBBehaviour boundsBehaviour = new OOBBehaviour();
            boundsBehaviour.OutOfBoundsEvent += delegate(object sender, EventArgs e)
            {
                // The out-of-bounds flag is set every time the event fires.
                HUD.PlayerOutOfBounds = true;

                // The countdown restarts and a death scene is queued only when OobCountdown has
                // dropped below zero. A value of 3.5 changes nothing more, while -0.01 resets it
                // to 10 and sets NextScene.
                if (HUD.OobCountdown < 0.0f)
                {
                    HUD.OobCountdown = 10.0f;
                    // As on a hull death, the death scene restarts the level recorded here.
                    AfterJumpScene = SceneManager.CurrentScene;
                    // Any mode other than Survival goes to DEATH_SCENE, and Survival goes to
                    // DEATH_SCENE_WAVE.
                    if (GameSettings.GameMode != GameMode.Survival)
                    {                        
                        NextScene = SceneObject.DEATH_SCENE; 
                    }
                    else
                    { 
                        NextScene = SceneObject.DEATH_SCENE_WAVE;
                    }
                }
            };
            // Returning inside bounds only clears the HUD flag and leaves OobCountdown untouched.
            boundsBehaviour.InsideOfBoundsEvent += delegate(object sender, EventArgs e)
            {
                HUD.PlayerOutOfBounds = false;
            };

            ai.AddBehaviour("Limit", boundsBehaviour);

            //Controls for the UI Camera and Game Controller Input
            ai.AddBehaviour("Main", new PlayerControlDecisionBehaviour(controllingPlayer, cameraEntity, GameplayObjects._PLAYER_SPEED));

            // The AI holds behaviours keyed MovementBehaviour, WeaponBehaviour, Missile 0 onward,
            // Limit and Main.
            playerEntity.Add(ai);

            return ai;
        }

        /// <summary>
        /// Adds the primary collider to player's fighter allowing strength and shield functions when collisions occur.
        /// </summary>
        /// <param name="playerEntity"></param>
        /// <returns></returns>
        private Collider AddPlayerCollider(Entity playerEntity)
        {
            // The fighter uses a CompositeCollider tagged Friendly, built from the sub-colliders
            // listed below.
            CompositeCollider collider = new CompositeCollider();
            collider.Tag = IFFTag.Friendly;

            collider.OnCollisionEnter += delegate(Collider collider2, Collider other)
            {
                // Waypoints cause no damage. This check uses Equals, whereas the drone and shield
                // callbacks use Contains.
                if (other.Parent.Name.Equals("Waypoint"))
                {
                    return;
                }

                // A carrier contact takes 50 from a positive shield, or zeroes the hull when the
                // shield is zero or less. For example, a shield of 30 drops to -20, and the next
                // carrier contact then zeroes the hull.
                if (other.Parent.Name.Contains("Carrier"))
                {
                    if (HUD.ShieldStrength > 0.0f)
                    {
                        HUD.ShieldStrength -= 50.0f;
                    }
                    else
                    {
                        HUD.HullStrength = 0.0f;
                    }
                }
                else
                {
                    // Other contacts take 1 from the hull while the shield is positive and 10 once
                    // it is not. This collider never lowers the shield for them; the shield
                    // entity's own collider does that.
                    if (HUD.ShieldStrength > 0.0f)
                    {
                        HUD.HullStrength -= 1.0f;
                    }
                    else
                    {
                        HUD.HullStrength -= 10.0f;
                    }
                }
                
                // Whenever the hull is at zero or below, the death scene is chosen by game mode
                // and the current scene is recorded in AfterJumpScene.
                if (HUD.HullStrength <= 0.0f)
                {
                    if (GameSettings.GameMode != GameMode.Survival)
                    {
                        NextScene = SceneObject.DEATH_SCENE;
                        AfterJumpScene = SceneManager.CurrentScene;
                        return;
                    }
                    else
                    {
                        NextScene = SceneObject.DEATH_SCENE_WAVE;
                        AfterJumpScene = SceneManager.CurrentScene;
                        return;
                    }
                }
            };

            // Continuing contact follows the same rules at smaller rates. For example, 20 stay
            // calls against a non-carrier with the shield up cost 20 × 0.1 = 2 hull.
            collider.OnCollisionStay += delegate(Collider collider2, Collider other)
            {
                if (other.Parent.Name.Equals("Waypoint"))
                {
                    return;
                }

                // A carrier in sustained contact drains 5 shield per call while the shield is
                // positive, then zeroes the hull.
                if (other.Parent.Name.Contains("Carrier"))
                {
                    if (HUD.ShieldStrength > 0.0f)
                    {
                        HUD.ShieldStrength -= 5.0f;
                    }
                    else
                    {
                        HUD.HullStrength = 0.0f;
                    }
                }
                else
                {

                    if (HUD.ShieldStrength > 0.0f)
                    {
                        HUD.HullStrength -= .1f;
                    }
                    else
                    {
                        HUD.HullStrength -= 1.0f;
                    }
                }
                

                if (HUD.HullStrength <= 0.0f)
                {
                    // Here the death scene is chosen by testing for OpenWorld, while the enter
                    // handler tests for anything other than Survival.
                    if (GameSettings.GameMode == GameMode.OpenWorld) 
                    { 
                        NextScene = SceneObject.DEATH_SCENE;
                        AfterJumpScene = SceneManager.CurrentScene;
                    }
                    else
                    {
                        NextScene = SceneObject.DEATH_SCENE_WAVE;
                        AfterJumpScene = SceneManager.CurrentScene;
                    }
                }
            };

            // An exit handler is attached but has an empty body.
            collider.OnCollisionExit += delegate(Collider collider2, Collider other)
            { };

            // There are 13 sub-colliders, each given a name, an offset and a float size. They
            // mirror in x, and their z values run from -11 at the nose to 12 at the engines.
            collider.AddSubCollider("Left Wing", new Vector3(-5.5f, 1f, 3f), 2.5f);
            collider.AddSubCollider("Left Wing Tip", new Vector3 (-10f, 1f, 4f), 2f);
            collider.AddSubCollider("Right Wing", new Vector3(5.5f, 1f, 3f), 2.5f);
            collider.AddSubCollider("Right Wing Tip", new Vector3(10f, 1f, 4f), 2f);
            collider.AddSubCollider("Left Engine", new Vector3 (-3f, 0f, 12f), 2f);
            collider.AddSubCollider("Right Engine", new Vector3 (3f, 0f, 12f), 2f);
            collider.AddSubCollider("Left Tail", new Vector3(-2f, -0.9f, 8f), 2.75f);
            collider.AddSubCollider("Right Tail", new Vector3(2f, -0.9f, 8f), 2.75f);
            collider.AddSubCollider("Back", new Vector3 (0f, -0.9f, 4), 3.2f);
            collider.AddSubCollider("Middle", new Vector3 (0f, -0.9f, 0.5f), 3.75f);
            collider.AddSubCollider("Front", new Vector3(0f, -0.75f, -4.25f), 3f);
            collider.AddSubCollider("Cockpit", new Vector3(0f, -1f, -8), 2.25f);
            collider.AddSubCollider("Nose", new Vector3(0f, -1.5f, -11f), 1.75f);            

            playerEntity.Add(collider);

            return collider;
        }

        /// <summary>
        /// Adds the player's shield collider decrementing their shield and or hull power.
        /// </summary>
        /// <param name="shieldEntity"></param>
        /// <returns></returns>
        private Collider AddPlayerShieldCollider(Entity shieldEntity)
        {
            // The shield collider is a sphere tagged Friendly, scaled further down to match the
            // shield renderer.
            SphereCollider collider = new SphereCollider();
            collider.Tag = IFFTag.Friendly;

            collider.OnCollisionEnter += delegate(Collider collider2, Collider other)
            {
                // Waypoint contacts are ignored, matched with Contains.
                if (other.Parent.Name.Contains("Waypoint"))
                {
                    return;
                }

                // Each new contact takes 10 shield, sets the static ShieldModel.VISIBLE flag and
                // plays the Shield sound.
                HUD.ShieldStrength -= 10.0f;
                ShieldModel.VISIBLE = true;
                AudioManager.Play("Shield", 1.0f, 0.0f, 0.0f);

                // Once the shield is at zero or below, the shield entity is disabled and hidden.
                // For example, a shield of 10 hit by one new contact falls to 0 and is switched
                // off.
                if (HUD.ShieldStrength <= 0.0f)
                {
                    collider2.Parent.Enabled = false;
                    collider2.Parent.Visible = false;
                }
            };

            collider.OnCollisionStay += delegate(Collider collider2, Collider other)
            {
                if (other.Parent.Name.Contains("Waypoint"))
                {
                    return;
                }

                // Sustained contact drains 1 shield per call and plays no sound.
                HUD.ShieldStrength -= 1;
                ShieldModel.VISIBLE = true;

                

                if (HUD.ShieldStrength <= 0.0f)
                {
                    collider2.Parent.Enabled = false;
                    collider2.Parent.Visible = false;
                }
            };

            
            // The scale of 7.5 matches the shield renderer's scale set in Initialise.
            collider.Transform.Scale = new Vector3(7.5f);

            shieldEntity.Add(collider);

            return collider;
        }

        /// <summary>
        /// Adds the AI used to keep the player's shield matched to the target entity.
        /// </summary>
        /// <param name="shieldEntity"></param>
        /// <param name="targetEntity"></param>
        /// <returns></returns>
        private AICore AddShieldAICore(Entity shieldEntity, Entity targetEntity)
        {
            // ShieldBehaviour is stored under Match and given the fighter entity to follow.
            AICore ai = new AICore();
            ai.AddBehaviour("Match", new ShieldBehaviour(targetEntity));
            shieldEntity.Add(ai);

            return ai;
        }


        /// <summary>
        /// Waypoint collider required to provide functionality for end of scene.
        /// </summary>
        /// <param name="waypointEntity"></param>
        /// <returns></returns>
        private Collider AddWaypointCollider(Entity waypointEntity)
        {
            // The waypoint uses a static cube collider scaled to 15 with no callbacks. Other
            // colliders recognise it by the entity name Waypoint.
            CubeCollider collider = new CubeCollider();
            collider.Transform.Scale = new Vector3(15);
            collider.Static = true;

            waypointEntity.Add(collider);

            return collider;
        }
    }
}
