/*
 * A single method switches online state, with an auto-cache flag, returning an ECUCmdOutputStream.
 */
namespace drarono.ecucomm
{
	public interface ECUOnlineInterface
	{
		ECUCmdOutputStream setOnline(bool val, bool doAutoCache);
	}
}
