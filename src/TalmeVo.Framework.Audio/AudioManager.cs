using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace TalmeVo.Framework.Audio {
	/// <summary>
	/// Playback settings kept by value and copied onto an instance with ApplySettings. The default
	/// struct value has volume 0, pitch 0, pan 0 and no looping, so it plays silently.
	/// </summary>
	public struct SoundEffectInstanceSettings {
		// PRIVATE VARIABLES

		// (field) Bool value; indicates whether a looped SoundEffect should play.
		private bool _isLooped;
		// (field) Float value; controls the panning of a SoundEffect.
		private float _pan;
		// (field) Float value; controls the pitch of a SoundEffect.
		private float _pitch;
		// (field) Float value; controls the volume of a SoundEffect.
		private float _volume;



		// PUBLIC PROPERTIES

		// (get-only) Bool value; indicates whether a looped SoundEffect should play.
		public bool IsLooped {
			get { return _isLooped; }
		}

		// (get-only) Float value; controls the panning of a SoundEffect.
		public float Pan {
			get { return _pan; }
		}

		// (get-only) Float value; controls the pitch of a SoundEffect.
		public float Pitch {
			get { return _pitch; }
		}

		// (get-only) Float value; controls the volume of a SoundEffect.
		public float Volume {
			get { return _volume; }
		}



		// CONSTRUCTORS
		public SoundEffectInstanceSettings(bool loop)
			: this(1.0f, 0.0f, 0.0f, loop) {
		}

		/// <summary>
		/// Volume runs 0 to 1, pitch and pan run -1 to 1, with 0 meaning no shift or centred. The
		/// single-argument constructor uses 1, 0, 0: full volume, unchanged pitch, centred.
		/// </summary>
		public SoundEffectInstanceSettings(float volume, float pitch, float pan, bool loop) {
			_isLooped = loop;
			_pan = pan;
			_pitch = pitch;
			_volume = volume;
		}
		// UTILITY METHODS

		// Applies these settings to the specified SoundEffectInstance.
		public void ApplySettings(SoundEffectInstance soundEffectInstance) {
			// XNA only allows IsLooped to change before an instance first plays. On a paused or
			// playing instance the loop flag is left as it is, while pan, pitch and volume still
			// apply.
			if( soundEffectInstance.State == SoundState.Stopped ) {
				soundEffectInstance.IsLooped = IsLooped;
			}

			soundEffectInstance.Pan = Pan;
			soundEffectInstance.Pitch = Pitch;
			soundEffectInstance.Volume = Volume;
		}
	}

	/// <summary>
	/// Static facade over one singleton. Name-keyed effects live on the instance, while numbered
	/// and unmanaged instances live in static fields and survive until Clear, ClearInstances or
	/// Dispose.
	/// </summary>
	public class AudioManager : GameComponent {
		// PRIVATE VARIABLES

		// (field) Static AudioManager instance variable.
		private static AudioManager _instance;
		// (field) Float value; indicates the memorised value of SoundEffect volume.
		private static float _volumeTemp;
		// (field) Int value; the most recently assigned SoundEffectInstance ID.
		private static int _nextIdentifier = -1;
		// (field) Dictionary mapping SoundEffectInstance IDs to the instances themselves.
		private static Dictionary<int, SoundEffectInstance> _soundInstances = new Dictionary<int, SoundEffectInstance>();
		// (field) List which stores unmanaged SoundEffectInstances until they have stopped playing.
		private static List<SoundEffectInstance> _tempInstances = new List<SoundEffectInstance>();
		// (field) Dictionary mapping String objects to SoundEffect objects.
		private Dictionary<string, SoundEffect> _soundEffectList;
		// (field) List of the AudioEmitterComponents registered with the AudioManager.
		private static List<AudioEmitterComponent> _emitterComponents = new List<AudioEmitterComponent>();



		// PUBLIC PROPERTIES

		// (get-only) Static ContentManager value; references the ParentGame's ContentManager.
		public static ContentManager ContentManager {
			// Initialise must have run first, because ParentGame is null until then.
			get { return ParentGame.Content; }
		}

		// (get-only) Static Game value; references the Game object which this GameComponent is a child of.
		public static Game ParentGame {
			get {
				if( _instance == null ) {
					return null;
				}

				return _instance.Game;
			}
		}



		// XNA AUDIO PROPERTIES

		// (prop) Static float value; controls the distance scale of SoundEffect objects.
		public static float DistanceScale {
			get { return SoundEffect.DistanceScale; }
			set {
				SoundEffect.DistanceScale = value;

				return;
			}
		}

		// (prop) Static float value; controls the doppler scale of SoundEffect objects.
		public static float DopplerScale {
			get { return SoundEffect.DopplerScale; }
			set {
				SoundEffect.DopplerScale = value;

				return;
			}
		}

		// (prop) Static float value; controls the volume of SoundEffect objects.
		public static float MasterVolume {
			get { return SoundEffect.MasterVolume; }
			set {
				SoundEffect.MasterVolume = value;

				return;
			}
		}

		// (prop) Static bool value; indicates whether the SoundEffects are audible (false) or silent (true).
		public static bool Mute {
			// Reports muted whenever master volume is 0, including when it was set to 0 through
			// MasterVolume rather than Mute.
			get { return (SoundEffect.MasterVolume == 0.0f); }
			set {
				if( value ) {
					// Unmuting restores the volume memorised at the most recent mute. Muting twice
					// in a row memorises 0 the second time.
					_volumeTemp = SoundEffect.MasterVolume;
					SoundEffect.MasterVolume = 0.0f;
				} else {
					SoundEffect.MasterVolume = _volumeTemp;
				}

				return;
			}
		}



		// CONSTRUCTORS

		private AudioManager(Game game)
			: base( game ) {

			// Add this GameComponent to the parent Game's components, so the game calls Update
			// each frame, which is what prunes stopped unmanaged instances.
			game.Components.Add( this );

			_soundEffectList = new Dictionary<string, SoundEffect>();

			return;
		}



		// PROTECTED METHODS

		// (method) Disposes the game component, clearing any SoundEffects which were loaded.
		protected override void Dispose(bool disposing) {
			// Clear the name to SoundEffect mapping.
			_soundEffectList.Clear();
			// Resets all static state so a later Initialise builds a fresh singleton with IDs
			// starting again at 0.
			_nextIdentifier = -1;

			// Dispose of AudioManager singleton.
			_instance = null;

			_soundInstances.Clear();
			_tempInstances.Clear();

			base.Dispose( disposing );

			return;
		}

		// (method) Updates the game component, removing any unmanaged instances which have stopped.
		public override void Update(GameTime gameTime) {
			// Works over a snapshot because removing from a List while enumerating it throws.
			// Removal from the live list is safe here.
			SoundEffectInstance[] arrayInstances = new SoundEffectInstance[_tempInstances.Count];

			_tempInstances.CopyTo( arrayInstances );

			for( int i = 0; i < arrayInstances.Length; i++ ) {
				if( arrayInstances[i].State == SoundState.Stopped ) {
					_tempInstances.Remove( arrayInstances[i] );
					arrayInstances[i].Dispose();
				}
			}

			// Clear the array in memory.
			arrayInstances = null;

			base.Update( gameTime );

			return;
		}



		// STATIC METHODS

		// (method) Registers an AudioEmitterComponent with the AudioManager, once.
		public static void AddEmitterComponent(AudioEmitterComponent emitterComponent) {
			if( !_emitterComponents.Contains( emitterComponent ) ) {
				_emitterComponents.Add( emitterComponent );
			}

			return;
		}

		// (method) Returns a bool depending on whether the SoundEffect is successfully added.
		public static bool AddSoundEffect(string name, SoundEffect soundEffect) {
			if( _instance == null ) {
				// The singleton has yet to be initialised.
				return false;
			}

			// A duplicate name keeps the first effect but still returns true, so true means the
			// name is usable rather than that it was replaced.
			if( !_instance._soundEffectList.ContainsKey( name ) ) {
				// The SoundEffect list does not contain the specified name; add the SoundEffect to the list.
				_instance._soundEffectList.Add( name, soundEffect );
			}

			return true;
		}

		// (method) Returns a bool depending on whether the SoundEffect is successfully added.
		public static bool AddSoundEffect(string name, string assetname) {
			if( _instance == null ) {
				// The singleton has yet to be initialised.
				return false;
			}

			// ContentManager caches loads by asset name, so several names can share one loaded
			// effect. A missing asset throws here instead of returning false.
			return AddSoundEffect( name, ContentManager.Load<SoundEffect>( assetname ) );
		}

		// (method) Clears the SoundEffect buffers.
		public static void Clear() {
			if( _instance != null ) {
				_instance._soundEffectList.Clear();
			}

			// The numbered instances are stopped and released before they are forgotten, so none
			// keeps playing out of reach.
			ClearInstances();
			_nextIdentifier = -1;

			return;
		}

		// (method) Clears the SoundEffect instances which are currently managed by the AudioManager.
		public static void ClearInstances() {
			foreach( SoundEffectInstance soundInstance in _soundInstances.Values ) {
				if( soundInstance.State != SoundState.Stopped ) {
					soundInstance.Stop();
				}
				soundInstance.Dispose();
			}

			_soundInstances.Clear();

			return;
		}

		// (method) Returns a bool depending on whether the specified SoundEffect exists within the SoundEffect buffer.
		public static bool Contains(string name) {
			if( _instance == null ) {
				return false;
			}

			return _instance._soundEffectList.ContainsKey( name );
		}

		// (method) Returns the int ID of the new SoundEffectInstance, or -1 if the instance could not be created.
		public static int CreateSoundInstance(string identifier, SoundEffectInstanceSettings settings) {
			SoundEffectInstance soundInstance;

			if( _instance == null ) {
				// The singleton has yet to be initialised.
				return -1;
			}

			// An unknown name returns -1 without using up an ID.
			if( _instance._soundEffectList.ContainsKey( identifier ) ) {
				// The specified identifier exists within the SoundEffect buffer; it is OK to proceed.
				++_nextIdentifier;

				soundInstance = _instance._soundEffectList[identifier].CreateInstance();
				settings.ApplySettings( soundInstance );

				// An ID is only consumed once the instance is actually created.
				_soundInstances.Add( _nextIdentifier, soundInstance );

				return _nextIdentifier;
			}

			return -1;
		}

		// (method) Initialises the static instance of the AudioManager, unless it has already been initialised.
		public static void Initialise(Game game) {
			if( _instance != null ) {
				// The singleton has already been initialised.
				return;
			}

			_instance = new AudioManager( game );

			return;
		}

		// (method) Returns a bool, depending on whether the SoundEffect was paused or not.
		public static bool Pause(int identifier) {
			// Returns false for unknown IDs and for instances that are stopped or already paused.
			if( _soundInstances.ContainsKey( identifier ) ) {
				// The specified identifier is a key within the SoundEffectInstance ID-to-instance mapping dictionary.
				if( _soundInstances[identifier].State == SoundState.Playing ) {
					// The sound is playing, so it is OK that we pause it.
					_soundInstances[identifier].Pause();

					return true;
				}
			}

			return false;
		}

		// (method) Returns a bool, depending on whether the SoundEffect began to play or to continue as opposed to pause.
		public static bool Play(int identifier) {
			// A sound that is already playing returns false and is left untouched.
			if( _soundInstances.ContainsKey( identifier ) ) {
				// The specified identifier is a key within the SoundEffectInstance ID-to-instance mapping dictionary.
				if( _soundInstances[identifier].State == SoundState.Paused ) {
					// The sound is paused, so it is OK that we resume it.
					_soundInstances[identifier].Resume();

					return true;
				}

				if( _soundInstances[identifier].State == SoundState.Stopped ) {
					// The sound is not playing, so call its play routine.
					_soundInstances[identifier].Play();

					return true;
				}
			}

			return false;
		}

		// (method) Returns a bool, depending on whether the SoundEffect began to play or to continue as opposed to pause.
		public static bool Play(int identifier, AudioEmitter emitter, params AudioListener[] listeners) {
			// The 3D position is applied before Resume or Play so the first audible samples are
			// already positioned. Listeners may hold one or several AudioListener objects.
			if( _soundInstances.ContainsKey( identifier ) ) {
				// The specified identifier is a key within the SoundEffectInstance ID-to-instance mapping dictionary.
				if( _soundInstances[identifier].State == SoundState.Paused ) {
					// The sound is paused, so it is OK that we resume it.
					_soundInstances[identifier].Apply3D( listeners, emitter );
					_soundInstances[identifier].Resume();

					return true;
				}

				if( _soundInstances[identifier].State == SoundState.Stopped ) {
					// The sound is not playing, so call its play routine.
					_soundInstances[identifier].Apply3D( listeners, emitter );
					_soundInstances[identifier].Play();

					return true;
				}
			}

			return false;
		}

		// Plays the specified SoundEffect at full volume, normal pitch and centred.
		public static bool Play(string name) {
			return Play( name, 1.0f, 0.0f, 0.0f );
		}

		// Plays the specified SoundEffect at the given volume, normal pitch and centred.
		public static bool Play(string name, float volume) {
			return Play( name, volume, 0.0f, 0.0f );
		}

		// Plays the specified SoundEffect with the given volume, pitch and panning.
		public static bool Play(string name, float volume, float pitch, float pan) {
			if( _instance == null ) {
				// The singleton has yet to be initialised.
				return false;
			}

			// SoundEffect.Play returns false when the platform's limit on simultaneous sounds is
			// reached. That result is passed through here.
			if( _instance._soundEffectList.ContainsKey( name ) ) {
				// The specified SoundEffect sound effect name exists; it is OK to proceed.
				return _instance._soundEffectList[name].Play( volume, pitch, pan );
			}

			return false;
		}

		// (method) Plays a new instance of the named SoundEffect positioned relative to the given emitter and listeners.
		public static bool Play(string name, AudioEmitter emitter, params AudioListener[] listeners) {
			SoundEffectInstance instance;

			if( _instance == null ) {
				// The singleton has yet to be initialised.
				return false;
			}

			// The instance gets no ID, so it cannot be paused or stopped later. It is only tracked
			// until it stops.
			if( _instance._soundEffectList.ContainsKey( name ) ) {
				instance = _instance._soundEffectList[name].CreateInstance();
				instance.Apply3D( listeners, emitter );
				instance.Play();

				_tempInstances.Add( instance );

				return true;
			}

			return false;
		}

		// (method) Unregisters an AudioEmitterComponent from the AudioManager.
		public static void RemoveEmitterComponent(AudioEmitterComponent emitterComponent) {
			_emitterComponents.Remove( emitterComponent );

			return;
		}

		// (method) Returns a bool depending on whether the SoundEffect was successfully removed.
		public static bool RemoveSoundEffect(string name) {
			if( _instance == null ) {
				// The singleton has yet to be initialised.
				return false;
			}

			if( _instance._soundEffectList.ContainsKey( name ) ) {
				// The current instance contains the specified name.
				return _instance._soundEffectList.Remove( name );
			}

			return false;
		}

		// (method) Returns a bool depending on whether the SoundEffect was stopped or not.
		public static bool Stop(int identifier, bool immediate) {
			// Passing false for immediate lets the sound finish as authored, for example its loop
			// tail, so State may stay non-Stopped for a while after this returns.
			if( _soundInstances.ContainsKey( identifier ) ) {
				// The specified identifier is a key within the SoundEffectInstance ID-to-instance mapping dictionary.
				if( _soundInstances[identifier].State != SoundState.Stopped ) {
					// The sound is not already stopped, so we can call the Stop method with the specified conditions.
					_soundInstances[identifier].Stop( immediate );

					return true;
				}
			}

			return false;
		}
	}
}
