using TalmeVo.Framework;

namespace RAD_Infinitum.Components
{
    /// <summary>
    /// Hit counter kept per enemy entity; it starts at zero and is copied by Clone.
    /// </summary>
    public class EnemyStatistics : EntityComponent
    {
        private int _numHits;

        public int NumHits
        {
            get { return _numHits; }
            set { _numHits = value; }
        }


        /// <summary>
        /// Default constructor for an empty element
        /// </summary>
        public EnemyStatistics() : base()
        {
            Name = "EnemyStatistics";
            _numHits = 0;
        }

        /// <summary>
        /// Returns a copy of the current element
        /// </summary>
        /// <returns>Returns copy of the component</returns>
        public override EntityComponent Clone()
        {
            // The clone carries over the hit count, so an enemy cloned from a damaged template
            // starts with those hits.
            return new EnemyStatistics()
            {
                Name = this.Name,
                Transform = Transform.Clone(),
                _numHits = _numHits
            };
        }

        /// <summary>
        /// Disposes of this component
        /// </summary>
        public override void Dispose()
        {
        }

        /// <summary>
        /// Current element initialises this component
        /// </summary>
        public override void Initialise()
        {
        }
    }
}
