/*
 * Contract for items laid onto a Windows Forms panel at y, then persisting values.
 */
using System.Windows.Forms;
namespace drarono.data
{
	public interface PropertyDesc
	{
		void  initialize(Panel panel, int y);
		
		void  persistValues(bool retainLocally);
	}
}
