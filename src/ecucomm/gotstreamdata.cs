/*
 * A delegate type for handlers taking an int buffer slice by offset and length.
 */
namespace drarono.ecucomm
{
	public delegate void  gotStreamHandler(int[] buf, int off, int len);
}
