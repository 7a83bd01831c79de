/*
 * A parameterless delegate type with no return value, usable as a zero-button callback.
 */
namespace drarono
{
	public delegate void  gotzerobtn();
}
