/// <summary>
/// Value-type id for an audio actor in which zero means empty and invalid. Equality, hashing and
/// text all use the id alone, so any two handles with the same number compare equal.
/// </summary>
public struct AudioActorHandle : System.IEquatable<AudioActorHandle>
{
	public static AudioActorHandle Empty { get; } = new AudioActorHandle(0);

	private readonly int _id;

	public AudioActorHandle(int id)
	{
		_id = id;
	}

	public bool IsValid()
	{
		return _id != 0;
	}

	public bool Equals(AudioActorHandle other)
	{
		return _id == other._id;
	}

	public override bool Equals(object other)
	{
		return other is AudioActorHandle && Equals((AudioActorHandle)other);
	}

	public override int GetHashCode()
	{
		return _id;
	}

	public static bool operator ==(AudioActorHandle a, AudioActorHandle b)
	{
		return a._id == b._id;
	}

	public static bool operator !=(AudioActorHandle a, AudioActorHandle b)
	{
		return a._id != b._id;
	}

	public override string ToString()
	{
		return _id.ToString();
	}
}
