/*
 * Reallocator hook that takes the old block as a byte array plus a new size and alignment.
 */
namespace Epic.OnlineServices.Platform
{
	public delegate nint ReallocateMemoryFunc(byte[] pointer, int sizeInBytes, int alignment);
}
