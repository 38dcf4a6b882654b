using System;

namespace AmplifyImpostors
{
	/// <summary>
	/// Each member is one bit so several overrides can be combined; NameSuffix takes the implicit
	/// value 2 after OutputToggle = 1.
	/// </summary>
	[Flags]
	public enum OverrideMask
	{
		OutputToggle = 1,
		NameSuffix,
		RelativeScale = 4,
		ColorSpace = 8,
		QualityCompression = 16,
		FileFormat = 32
	}

	/// <summary>
	/// Values are divisors, so Half is 2 by implicit numbering and Quarter is 4; a 2048 texture at
	/// Quarter gives 512.
	/// </summary>
	public enum TextureScale
	{
		Full = 1,
		Half,
		Quarter = 4,
		Eighth = 8
	}

	public enum TextureCompression
	{
		None,
		Normal,
		High,
		Low
	}

	public enum TextureChannels
	{
		RGBA,
		RGB
	}

	/// <summary>
	/// Custom takes its own value after URP, so the two compare unequal and a switch can hold case
	/// labels for both.
	/// </summary>
	public enum RenderPipelineInUse
	{
		None,
		LW,
		HD,
		URP,
		Custom
	}

	public enum CutMode
	{
		Automatic,
		Manual
	}

	public enum LODReplacement
	{
		DoNothing,
		ReplaceCulled,
		ReplaceLast,
		ReplaceAllExceptFirst,
		ReplaceSpecific,
		ReplaceAfterSpecific,
		InsertAfter
	}

	public enum RenderingMaps
	{
		Standard,
		Custom
	}

	public enum FolderMode
	{
		RelativeToPrefab,
		Global
	}

	public enum ImpostorType
	{
		Spherical,
		Octahedron,
		HemiOctahedron
	}

	/// <summary>
	/// Bit flags, so buffers can be combined; AlbedoAlpha | NormalDepth is 5.
	/// </summary>
	[Flags]
	public enum DeferredBuffers
	{
		AlbedoAlpha = 1,
		SpecularSmoothness = 2,
		NormalDepth = 4,
		EmissionOcclusion = 8
	}

	public enum ImageFormat
	{
		PNG,
		TGA
	}
}
