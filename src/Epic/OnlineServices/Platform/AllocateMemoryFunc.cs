/*
 * Custom allocator hook that returns a native address for a given size and alignment.
 */
namespace Epic.OnlineServices.Platform
{
	public delegate nint AllocateMemoryFunc(int sizeInBytes, int alignment);
}
