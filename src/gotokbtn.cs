/*
 * A parameterless delegate type with no return value, usable as an OK-button callback.
 */
namespace drarono
{
	public delegate void  gotokbtn();
}
