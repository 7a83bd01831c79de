/*
 * Listener contract that is notified with a DatasetEvent whenever it is called on change.
 */
namespace drarono.event1
{
	public interface DatasetListener
	{
		void  datasetChanged(DatasetEvent e);
	}
}
