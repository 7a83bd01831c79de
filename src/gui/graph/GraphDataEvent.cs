/*
 * Event arguments that carry an array of graph values and an integer kind code; the three
 * constants below define the kind codes.
 */
using System;

namespace drarono.gui.graph
{
    public class GraphDataEvent:EventArgs
    {
        public const int NEW_DATA = 0;
        public const int DATA_UPDATE = 1;
        public const int DATA_RESET = 2;


        internal float[] values;
        private int id;

        public virtual float[] Values
        {
            get { return values; }
            set { this.values = value; }
        }
        public virtual int ID
        {
            get { return id; }
        }

        /// <summary>
        /// The id is stored unchecked, and Values stays null until it is set.
        /// </summary>
        public GraphDataEvent(Object source,int _id):base()
        {
            this.id = _id;
        }
    }
}
