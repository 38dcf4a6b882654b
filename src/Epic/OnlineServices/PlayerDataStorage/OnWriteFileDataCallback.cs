/*
 * Write-data callbacks: the public one returns bytes and a count through out parameters, while the
 * internal one fills a native buffer and a ref count.
 */
namespace Epic.OnlineServices.PlayerDataStorage
{
	public delegate WriteResult OnWriteFileDataCallback(WriteFileDataCallbackInfo data, out byte[] outDataBuffer, out uint outDataWritten);

	internal delegate WriteResult OnWriteFileDataCallbackInternal(nint messagePtr, nint outDataBuffer, ref uint outDataWritten);
}
