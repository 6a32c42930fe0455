using UnityEngine;

/// <summary>The base of every pooled object: BMPool.Abandon calls Release to clean it up for reuse.</summary>
public class BMRecycler : MonoBehaviour
{
	public virtual void Release()
	{
		gameObject.SetActive(false);
	}
}
