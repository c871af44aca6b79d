/*
 * Base class for entity components: it holds a name, a local Transform and the owning entity, and
 * raises PropertyChangedEvent through a shared helper when Name or Transform is replaced.
 * Subclasses implement cloning, disposal and initialisation, and use CopyHelper to carry the base
 * state into a clone.
 */
namespace TalmeVo.Framework
{
    public abstract class EntityComponent
    {
        #region Field Region

        private string _name;
        private Entity _parent;
        private Transform _transform;

        #endregion

        #region Event Region

        public event System.EventHandler<PropertyChangeEventArgs> PropertyChangedEvent;

        #endregion

        #region Property Region

        public string Name
        {
            get { return _name; }
            set
            {
                var oldValue = _name;
                _name = value;

                PropertyChanged("Name", oldValue, value);
            }
        }

        public Entity Parent { get { return _parent; } internal set { _parent = value; } }

        public Transform Transform
        {
            get { return _transform; }
            set
            {
                var oldValue = _transform;
                _transform = value;

                PropertyChanged("Transform", oldValue, value);
            }
        }

        #endregion

        #region Constructor Region

        public EntityComponent()
        {
            _name = "EntityComponent";
            _parent = null;
            _transform = new Transform();
        }

        #endregion

        #region Abstract Method Region

        public abstract EntityComponent Clone();

        public abstract void Dispose();

        public abstract void Initialise();

        #endregion

        #region Method Region

        protected void PropertyChanged(string propertyName, object oldValue, object newValue)
        {
            // Both values arrive as object, so == compares references: value types are boxed
            // separately and never match, so their changes are always reported, while the same
            // instance or two nulls return early.
            if (oldValue == newValue){return;}

            if (PropertyChangedEvent != null)
            {
                PropertyChangedEvent(this, new PropertyChangeEventArgs(propertyName, oldValue, newValue));
            }
        }

        protected virtual void CopyHelper(EntityComponent copy)
        {
            // Name is set before the event is copied, so the copy raises nothing here; afterwards
            // the copy shares the original's handlers.
            copy.Name = this.Name;
            copy._transform = this._transform.Clone();
            copy.PropertyChangedEvent = this.PropertyChangedEvent;
        }

        #endregion
    }
}
