using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps copies of a PoolObject prefab for reuse. A copy is free when its IsAvailable says so; the
/// pool never grows past maxCount copies.
/// </summary>
public class ObjectPool
{
	PoolObject prefab;
	int maxCount;
	List<PoolObject> pooled = new List<PoolObject>();

	public ObjectPool(PoolObject prefab, int initialCount, int maxCount)
	{
		this.prefab = prefab;
		this.maxCount = maxCount;

		for (int i = 0; i < initialCount; i++)
		{
			Create().MakeAvailable();
		}
	}

	PoolObject Create()
	{
		PoolObject copy = Object.Instantiate(prefab);
		pooled.Add(copy);
		return copy;
	}

	/// <summary>
	/// The first free copy, else a new one while the pool is under maxCount, else null.
	/// </summary>
	public PoolObject Retrieve()
	{
		for (int i = 0; i < pooled.Count; i++)
		{
			if (pooled[i].IsAvailable())
			{
				return pooled[i];
			}
		}

		if (pooled.Count < maxCount)
		{
			return Create();
		}

		return null;
	}

	/// <summary>
	/// Every copy the pool made, free or not.
	/// </summary>
	public List<PoolObject> RetrieveAll()
	{
		return pooled;
	}
}
