/*
 * Listener contract that is notified with an ECUEvent whenever it is called on change.
 */
namespace drarono.event1
{
	public interface ECUListener
	{
		void  ecuChanged(ECUEvent e);
	}
}
