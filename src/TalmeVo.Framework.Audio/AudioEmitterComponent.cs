using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using TalmeVo.Framework.Interfaces;

namespace TalmeVo.Framework.Audio {
	/// <summary>
	/// Entity part that owns one AudioEmitter and registers itself with AudioManager for its
	/// lifetime.
	/// </summary>
	public class AudioEmitterComponent : EntityComponent, IUpdateableComponent {
		private AudioEmitter _emitter;
		private bool _enabled;
		private int _updateOrder;



		// CONSTRUCTORS
		public AudioEmitterComponent() {
			_emitter = new AudioEmitter();
			_enabled = true;
			_updateOrder = 0;
		}



		// METHODS

		// (method) Returns a copy of this AudioEmitterComponent.
		public override EntityComponent Clone() {
			// The copy gets its own new emitter, so its position starts fresh. Only the enabled
			// flag and update order are copied.
			AudioEmitterComponent audioEmitterComponent = new AudioEmitterComponent();
			audioEmitterComponent._enabled = _enabled;
			audioEmitterComponent._updateOrder = _updateOrder;

			return audioEmitterComponent;
		}

		// (method) Disposes this AudioEmitterComponent.
		public override void Dispose() {
			AudioManager.RemoveEmitterComponent( this );
		}

		// (method) Initialises this AudioEmitterComponent.
		public override void Initialise() {
			// Registration happens in Initialise, not the constructor, so a clone is not
			// registered until it is initialised. Dispose undoes it.
			AudioManager.AddEmitterComponent( this );
		}



		// PROPERTIES

		// (get-only) AudioEmitter value; the emitter of sounds that come from the parent entity.
		public AudioEmitter Emitter {
			get { return _emitter; }
		}

		// (get-set) Bool value; Indicates whether this AudioEmitterComponent is enabled.
		public bool Enabled {
			get { return _enabled; }
			set {
				bool enabled = _enabled;

				_enabled = value;

				// The previous and new values are both reported, even when they are equal.
				base.PropertyChanged( "Enabled", enabled, value );
			}
		}

		// (get-set) Int value; Indicates the order in which this AudioEmitterComponent is updated.
		public int UpdateOrder {
			get { return _updateOrder; }
			set {
				int updateOrder = _updateOrder;

				_updateOrder = value;

				base.PropertyChanged( "UpdateOrder", updateOrder, value );
			}
		}

		// (method) Moves the emitter to the parent entity's position and facing.
		public void Update(GameTime gameTime) {
			Matrix world = Transform.GetMatrix() * Parent.Transform.GetMatrix();
			Matrix rotation = Parent.Transform.GetRotationMatrix();

			_emitter.Position = world.Translation;
			_emitter.Forward = rotation.Forward;
			_emitter.Up = rotation.Up;

			return;
		}
	}
}
