using UnityEngine;

/// <summary>
/// Trigger handler for one of a car's four wheel colliders: the wheel's dirt counter in Engine goes
/// down when the wheel enters a piece of track (layer Pista) and up when it leaves one, so it is 0
/// or less on the track and 1 off it.
/// </summary>
[System.Serializable]
public class RuotaCollisionManager : MonoBehaviour
{
	public Auto auto;

	public void OnTriggerEnter(Collider other)
	{
		contaSterrato(other, -1);
	}

	public void OnTriggerExit(Collider other)
	{
		contaSterrato(other, 1);
	}

	public void contaSterrato(Collider other, int delta)
	{
		if (other.gameObject.layer != LayerMask.NameToLayer("Pista"))
			return;
		if (transform == auto.colliderFL)
			auto.engine.sterratoFL += delta;
		else if (transform == auto.colliderFR)
			auto.engine.sterratoFR += delta;
		else if (transform == auto.colliderRL)
			auto.engine.sterratoRL += delta;
		else if (transform == auto.colliderRR)
			auto.engine.sterratoRR += delta;
	}
}
