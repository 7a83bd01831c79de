/*
 * A panel that stacks property descriptions as rows. initialize gives item i row i. Because each
 * item resizes the panel to 30*(i+1), three items leave it 90 pixels high.
 */
using System.Collections;
using System.Windows.Forms;

namespace drarono.data
{
	public class SimplePropertyEditPanel : System.Windows.Forms.Panel
	{
		private ArrayList propertyDescs;


		public SimplePropertyEditPanel( ArrayList _propertyDescs ):base()
		{
			propertyDescs = _propertyDescs;
		}
		
		
		
		public void  initialize()
		{
			for ( int i = 0; i < propertyDescs.Count; i++ )
			{
				PropertyDesc s = (PropertyDesc) propertyDescs[i];
				s.initialize(this, i);
			}
		}

		public void persistValues(bool retainLocally)
		{
			for ( int i = 0; i < propertyDescs.Count; i++ )
			{
				PropertyDesc s = (PropertyDesc) propertyDescs[i];
				s.persistValues( retainLocally );
			}
		}
	}
}
