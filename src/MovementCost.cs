using System;
using System.Drawing;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Calculates cost associated with movement using this <see cref="IRoutingEngine"/>.
    /// </summary>
    public struct MovementCost
    {
        private SizeF distance;
        private int turns;
        /// <summary>
        /// Creates a new instance with specified <paramref name="distance"/> and <paramref name="turns"/>.
        /// </summary>
        /// <param name="distance">A vertical and a horizontal distance to move.</param>
        /// <param name="turns">The number of required turns to complete the movement.</param>
        /// <exception cref="ArgumentException">The value of <paramref name="distance"/> or <paramref name="turns"/>
        /// is less than zero.</exception>
        public MovementCost( SizeF distance, int turns)
        {
            // Negative distances or turns are rejected here and by the Distance setter. The Turns
            // setter has no such check.
            if (distance.Width < 0 || distance.Height < 0) throw new ArgumentException("Invalid value. Cannot be negative.", nameof(distance));
            if (turns < 0) throw new ArgumentException("Invalid value. Cannot be negative.", nameof(turns));
            this.distance = distance;
            this.turns = turns;
        }

        /// <summary>
        /// Creates an empty instance.
        /// </summary>
        public static MovementCost Empty
        {
            get
            {
                // A new instance on each read, with zero distance and no turns.
                return new MovementCost(SizeF.Empty, 0);
            }
        }
        /// <summary>
        /// Gets or sets the vertical and horizontal distance of the movement.
        /// </summary>
        /// <exception cref="ArgumentException">Value assigned is less than zero.</exception>
        public SizeF Distance
        {
            get
            {
                return this.distance;
            }
            set
            {
                if (value.Width < 0 || value.Height < 0) throw new ArgumentException("Invalid value. Cannot be negative.", nameof(value));
                this.distance = value;
            }
        }
        /// <summary>
        /// Gets or sets the number of turns required for the movement.
        /// </summary>
        public int Turns
        {
            get
            {
                return this.turns;
            }
            set
            {
                this.turns = value;
            }
        }
    }
}
