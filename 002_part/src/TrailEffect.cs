using UnityEngine;

/// <summary>
/// A short trail flying in a straight line between two screen points (y down, as sprite
/// positions), e.g. from a building to a HUD counter. Its object moves by itself, calls
/// endTrailDelegate on arrival and is then destroyed.
/// </summary>
public class TrailEffect
{
	public enum Type
	{
		Default,
		Objective
	}

	public delegate void EndTrailDelegate(TrailEffect trail);

	public EndTrailDelegate endTrailDelegate;

	/// <summary>
	/// The moving object; null once the trail has arrived.
	/// </summary>
	public GameObject trail;

	/// <summary>
	/// speed is in units per second, z the depth of the trail.
	/// </summary>
	public void Init(float speed, float z, Vector2 from, Vector2 to, Type type)
	{
		trail = new GameObject("TrailEffect" + type);
		trail.transform.position = new Vector3(from.x, -from.y, z);
		Mover mover = trail.AddComponent<Mover>();
		mover.mOwner = this;
		mover.mSpeed = speed;
		mover.mDestination = new Vector3(to.x, -to.y, z);
	}

	private void Arrived()
	{
		GameObject.Destroy(trail);
		trail = null;
		if (endTrailDelegate != null)
			endTrailDelegate(this);
	}

	private class Mover : MonoBehaviour
	{
		public TrailEffect mOwner;
		public float mSpeed;
		public Vector3 mDestination;

		void Update()
		{
			Vector3 toGo = mDestination - transform.position;
			float step = mSpeed * Time.deltaTime;
			if (toGo.magnitude <= step)
			{
				transform.position = mDestination;
				mOwner.Arrived();
			}
			else
			{
				transform.position += toGo * (step / toGo.magnitude);
			}
		}
	}
}
