/*
 * A parameterless delegate type with no return value, usable as a cancel callback.
 */
namespace drarono
{
	public delegate void  gotcancel();
}
