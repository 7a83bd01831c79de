/*
 * Listener contract that is notified with a CalcsetEvent whenever it is called on change.
 */
namespace drarono.event1
{
	public interface CalcsetListener
	{
		void  calcsetChanged(CalcsetEvent e);
	}
}
