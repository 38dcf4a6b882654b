/*
 * Release hook that receives the block to free as a byte array.
 */
namespace Epic.OnlineServices.Platform
{
	public delegate void ReleaseMemoryFunc(byte[] pointer);
}
