/*
 * A delegate type for handlers that take one ECUCmd, matching ECUCmdInputStreamListener.gotECUCmd.
 */
namespace drarono.ecucomm
{
	public delegate void gotEcucmdHandler(ECUCmd cmd);
}
