/*
 * Turns trigger contacts into race events on the linked Auto by comparing the parent rigidbody's
 * direction of travel with the gate's yaw. A pass through the finish area more than 90 degrees off
 * the gate's facing raises checkPointsAlContrario. A forward pass first pays that counter back,
 * and is treated as a finish only once the counter is zero. Checkpoint triggers skip the direction
 * test.
 */
using UnityEngine;

/// <summary>
/// Trigger handler for a car's collider: counts finish-line crossings in the wrong direction and
/// forwards valid finish, checkpoint and pit-box events, and the AI gate reached, to the Auto.
/// </summary>
[System.Serializable]
public class AutoCollisionManager : MonoBehaviour
{
	public float ultimoTempoCheckpoint;
	public Auto auto;
	public Engine engine;
	[System.NonSerialized]
	public static int debugCounter;
	public void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.name == "TraguardoArea" || other.gameObject.name.StartsWith("Checkpoint"))
		{
			// Heading of travel in degrees, taken from the velocity of the parent rigidbody; the
			// difference from the gate's yaw is normalised by Utility.aggiustaAngolo before the
			// 90-degree test.
			var dirVelocita = Quaternion.LookRotation(transform.parent.rigidbody.velocity).eulerAngles.y;
			var dir = other.transform.eulerAngles.y;
			if (other.gameObject.name == "TraguardoArea" && !(Mathf.Abs(Utility.aggiustaAngolo(dirVelocita - dir)) <= 90))
			{
				auto.checkPointsAlContrario++;
			}
			else
			{
				if (other.gameObject.name == "TraguardoArea" && auto.checkPointsAlContrario > 0)
				{
					auto.checkPointsAlContrario--;
				}
				else
				{
					if (other.gameObject.name == "TraguardoArea")
					{
						auto.traguardo();
					}
					else
					{
						if (other.gameObject.name.StartsWith("Checkpoint"))
						{
							// Only the last character of the name is parsed, so Checkpoint3 gives
							// index 3; a non-digit last character makes int.Parse throw.
							auto.checkPoint(int.Parse(other.gameObject.name.Substring(other.gameObject.name.Length - 1)));
						}
					}
				}
				
			}
		}
		else
		{
			if (other.gameObject.name == "PistaBox")
			{
				auto.inBox(true);
			}
			else if (other.transform == auto.actualPIA)
			{
				auto.updateNextPIA();
			}
		}
	}
	/// <summary>
	/// Exit repeats the direction counting on the finish area but raises no finish or checkpoint
	/// event, so a reversed pass raises the counter on both entry and exit; leaving the pit box
	/// clears the in-box state.
	/// </summary>
	public void OnTriggerExit(Collider other)
	{
		if (other.gameObject.name == "TraguardoArea" || other.gameObject.name.StartsWith("Checkpoint"))
		{
			var dirVelocita = Quaternion.LookRotation(transform.parent.rigidbody.velocity).eulerAngles.y;
			var dir = other.transform.eulerAngles.y;
			if (other.gameObject.name == "TraguardoArea" && !(Mathf.Abs(Utility.aggiustaAngolo(dirVelocita - dir)) <= 90))
			{
				auto.checkPointsAlContrario++;
			}
			else
			{
				if (other.gameObject.name == "TraguardoArea" && auto.checkPointsAlContrario > 0)
				{
					auto.checkPointsAlContrario--;
				}
				
			}
		}
		else
		{
			if (other.gameObject.name == "PistaBox")
			{
				auto.inBox(false);
			}
		}
	}
}
