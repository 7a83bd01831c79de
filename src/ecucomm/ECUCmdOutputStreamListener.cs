/*
 * Callback contract reporting output data counts, an upcoming command send, and reply validity.
 */
namespace drarono.ecucomm
{
	public interface ECUCmdOutputStreamListener
	{
		void  wroteECUCmdOutputData(int cnt);
		void  sendingECUCmd();
		void  gotReply(bool good);
	}
}
