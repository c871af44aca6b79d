/*
 * Drives one enemy drone each frame through a four-state machine of Rest, Attack, Flee and
 * Regroup. It uses the shared ally, target and obstacle arrays and a pool of bolt entities. Each
 * state applies framework steering behaviours (Seek, Follow, Avoid) to the owner, and these may
 * change its position. The method then puts the position back, turns the drone toward where
 * steering placed it, damps its pitch and applies the movement behaviour. Disabled entities are
 * pruned from the arrays roughly once per second of game time.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using TalmeVo.Framework;
using TalmeVo.Framework.AI;
using TalmeVo.Framework.AI.Behaviours;

namespace RAD_Infinitum.Behaviours
{
  public class EnemyDroneDecisionTree : IDecisionTreeNode<Entity>
  {
    private Entity[] _allies;
    private Entity[] _boltPool;
    /// <summary>
    /// Seconds accumulated toward the next pruning pass.
    /// </summary>
    private float _elapsedTime;
    private FaceDirection _faceDirectionBehaviour;
    /// <summary>
    /// Seconds spent in Flee; it is reset when the drone switches to Regroup.
    /// </summary>
    private float _fleeTime;
    private float _magnitude;
    private MovementBehaviour _movementBehaviour;
    private Entity[] _obstacles;
    private EnemyState _state;
    private Entity[] _targets;

    public EnemyState State { get { return _state; } set { _state = value; } }

    /// <summary>
    /// The arrays are stored as given, so the drone shares them with the caller until the first
    /// pruning pass replaces each field with a new array. The ref parameters are never written
    /// back. A new drone starts in Rest.
    /// </summary>
    public EnemyDroneDecisionTree(Entity[] targets, ref Entity[] allies, Entity[] boltPool, ref Entity[] obstacles, float magnitude)
    {
      _allies = allies;
      _boltPool = boltPool;
      _elapsedTime = 0f;
      _faceDirectionBehaviour = new FaceDirection(Vector3.Zero);
      _faceDirectionBehaviour.SpinSpeed = 0.1f;
      _fleeTime = 0f;
      _magnitude = magnitude;
      _movementBehaviour = new MovementBehaviour(magnitude);
      _obstacles = obstacles;
      _state = EnemyState.Rest;
      _targets = targets;
    }

    // IDecisionTreeNode
    public IDecisionTreeNode<Entity> Clone()
    {
      // Passes the current, possibly already pruned arrays, so the copy starts from this drone's
      // view of allies and targets, but in Rest with zero timers and new behaviour instances.
      return new EnemyDroneDecisionTree(_targets, ref _allies, _boltPool, ref _obstacles, _magnitude);
    }

    // IDecisionTreeNode
    public void MakeDecision(GameTime gameTime, Entity owner)
    {
      var scene = SceneManager.GetScene(SceneManager.CurrentScene);
      // Without a current scene nothing happens this frame, and the timers do not advance either.
      if (scene == null)
        return;

      _elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
      // Subtracting one second instead of zeroing keeps the remainder (1.02 s leaves 0.02 s), so
      // passes stay about a second apart even when frame times are uneven.
      if (_elapsedTime > 1.0f)
      {
        _elapsedTime--;

        // One scratch list is reused for all three filters; each array is rebuilt from its enabled
        // entities only, and the list is cleared before the next filter.
        var enabled = new List<Entity>();

        for (int a = 0; a < _allies.Length; a++)
        {
          if (_allies[a].Enabled)
            enabled.Add(_allies[a]);
        }
        _allies = enabled.ToArray();
        enabled.Clear();

        for (int o = 0; o < _obstacles.Length; o++)
        {
          if (_obstacles[o].Enabled)
            enabled.Add(_obstacles[o]);
        }
        _obstacles = enabled.ToArray();
        enabled.Clear();

        for (int t = 0; t < _targets.Length; t++)
        {
          if (_targets[t].Enabled)
            enabled.Add(_targets[t]);
        }
        _targets = enabled.ToArray();
      }

      // Position and rotation are captured before any steering, because the behaviours below
      // change the owner's transform and these values are needed to restore it.
      var ownerPos = owner.Transform.Position;

      var ownerRot = owner.Transform.Rotation;
      var ownerMat = Matrix.CreateFromYawPitchRoll(ownerRot.Y, ownerRot.X, ownerRot.Z);

      if (_state == EnemyState.Regroup)
      {
        // With two or fewer allies left, the drone chases every target inside the level bounds
        // instead of gathering with the group.
        if (_allies.Length <= 2)
        {
          for (int i = 0; i < _targets.Length; i++)
          {
            if (GameSettings.LevelBounds.Contains(_targets[i].Transform.Position) == ContainmentType.Contains)
              new Seek(_magnitude, _targets[i]).Apply(gameTime, owner);
          }
        }
        else
        {
          for (int a = 0; a < _allies.Length; a++)
          {
            var allyPos = _allies[a].Transform.Position;
            if (GameSettings.LevelBounds.Contains(allyPos) == ContainmentType.Contains)
            {
              // Coming within 500 units of any in-bounds ally ends the regroup, and the break
              // stops it seeking the remaining allies this frame.
              if (Vector3.Distance(allyPos, ownerPos) < 500.0f)
              {
                _state = EnemyState.Rest;
                break;
              }
              new Seek(_magnitude, _allies[a]).Apply(gameTime, owner);
            }
          }
        }
      }
      else if (_state == EnemyState.Flee)
      {
        new Avoid(_magnitude, 1000.0f, _targets).Apply(gameTime, owner);
        new Avoid(_magnitude, 500.0f, _allies).Apply(gameTime, owner);
        new Avoid(_magnitude, 50.0f, _obstacles).Apply(gameTime, owner);

        _fleeTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
        // After five seconds of fleeing the drone switches to Regroup and rebuilds its ally list.
        // The scene's entities for the owner's name come first, followed by the allies that are
        // still enabled.
        if (_fleeTime >= 5.0f)
        {
          _fleeTime = 0.0f;
          _state = EnemyState.Regroup;

          var enabled = new List<Entity>(scene.GetNamedEntity(owner.Name));
          for (int a = 0; a < _allies.Length; a++)
          {
            if (_allies[a].Enabled)
              enabled.Add(_allies[a]);
          }

          _allies = new Entity[enabled.Count];
          enabled.CopyTo(_allies);
        }
      }
      else if (_state == EnemyState.Attack)
      {
        // The rest of this frame still runs the attack steps, and a Rest set below replaces this
        // Flee.
        if (_allies.Length <= 2)
          _state = EnemyState.Flee;

        for (int i = 0; i < _targets.Length; i++)
        {
          var doFollow = false;
          var targetPos = _targets[i].Transform.Position;
          var dist = Vector3.Distance(targetPos, ownerPos);
          // Within 2000 units the drone checks whether the target lies in a square 90-degree view
          // cone, 1 to 2000 units deep, along its forward axis. Only then does it face the target
          // and fire.
          if (dist <= 2000.0f)
          {
            var view = Matrix.CreateLookAt(ownerPos, ownerPos + (ownerMat.Forward * 2000.0f), Vector3.Up);
            var fov = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, 1.0f, 1.0f, 2000.0f);
            var boundingFrustum = new BoundingFrustum(view * fov);
            if (boundingFrustum.Contains(targetPos) == ContainmentType.Contains)
            {
              new FaceDirection(targetPos).Apply(gameTime, owner);
              // Takes the first disabled bolt in the pool; if none is free, no shot is fired. The
              // bolt spawns 30 units right of and 20 units ahead of the drone, with the drone's
              // rotation.
              for (int a = 0; a < _boltPool.Length; a++)
              {
                if (!_boltPool[a].Enabled)
                {
                  _boltPool[a].Enabled = true;
                  _boltPool[a].Visible = true;
                  _boltPool[a].Transform.Position = ownerPos + (ownerMat.Right * 30.0f) + (ownerMat.Forward * 20.0f);
                  _boltPool[a].Transform.Rotation = ownerRot;
                  break;
                }
              }
            }
            doFollow = true;
          }
          else if (dist <= 2000.0f * 5.0f)
          {
            // Between 2000 and 10000 units the drone follows the target at 200 units instead of
            // firing.
            new Follow(_magnitude, 200.0f, _targets[i]).Apply(gameTime, owner);
            doFollow = true;
          }
          // A target beyond 10000 units sets Rest. A later target in the same loop is still
          // followed or fired on, but the state stays Rest.
          if (!doFollow)
            _state = EnemyState.Rest;
        }

        new Avoid(_magnitude, 150.0f, _targets).Apply(gameTime, owner);
        new Avoid(_magnitude, 250.0f, _allies).Apply(gameTime, owner);
        new Avoid(_magnitude, 150.0f, _obstacles).Apply(gameTime, owner);
      }
      else if (_state == EnemyState.Rest)
      {
        for (int i = 0; i < _allies.Length; i++)
        {
          new Follow(_magnitude, 500.0f, _allies[i]).Apply(gameTime, owner);
        }

        for (int i = 0; i < _targets.Length; i++)
        {
          var targetPos = _targets[i].Transform.Position;
          // Any target closer than 2500 units switches the drone to Attack for the next frame.
          if (Vector3.Distance(targetPos, ownerPos) < 500.0f * 5.0f)
            _state = EnemyState.Attack;
        }

        new Avoid(_magnitude, 150.0f, _obstacles).Apply(gameTime, owner);
      }

      // The position left by steering becomes the point to face, and the drone is put back where
      // it started. Facing therefore turns it toward the steering result before the movement
      // behaviour runs.
      var nextPosition = owner.Transform.Position;
      owner.Transform.Position = ownerPos;
      _faceDirectionBehaviour.FocusPoint = nextPosition;
      _faceDirectionBehaviour.Apply(gameTime, owner);

      var nextRotation = owner.Transform.Rotation;
      // Pitch is damped by 1% per frame, so a pitch of 0.5 rad becomes 0.495 and levels out over
      // time.
      nextRotation.X = nextRotation.X * 0.99f;
      owner.Transform.Rotation = nextRotation;
      _movementBehaviour.Apply(gameTime, owner);
    }
  }
}
