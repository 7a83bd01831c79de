/*
 * Callback contract receiving ECUCmd objects and int-buffer slices given by offset and length.
 */
namespace drarono.ecucomm
{
	public interface ECUCmdInputStreamListener
	{
		void  gotECUCmd(ECUCmd cmd);
		void  gotStreamData(int[] buf, int off, int len);
	}
}
