/*
 * Drives a networked opponent car from pose samples received from a remote player instead of from
 * local AI. updateGhost stores each incoming sample, keeping only the newest two ordered by their
 * tempo field, and before the start lights it snaps the car onto the sample and asks RaceManager
 * to start the lights once every other car in ListaAuto is remote controlled. After the green
 * light, Update chases the newest sample each frame: it sets speed and steering from the sample
 * plus a correction toward its position, nudges the car sideways, and forwards throttle and brake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class IAAutoMulti : MonoBehaviour {

	public Auto auto;
	public Engine engine;
	public Specifiche specifiche;
	public Auto player;
	public float lastAngolo;
	public float tempoUltimo;
	public bool deveFrenare;
	public float modSterzata;
	public float aSpazio;
	public float pSpazio;
	public float modDistanza;
	public ClassificaManager classificaManager;
	public float sterzataSorpasso;
	public int isSorpassoDestra = -1;
	public GameObject[] listaAuto;
	/// <summary>
	/// Set on this car's first sample; every instance counts these flags to decide when all remote
	/// cars have reported.
	/// </summary>
	public bool remoteControlled;
	/// <summary>
	/// Guards the start-lights request so each instance sends it at most once.
	/// </summary>
	public bool richiestaSemaforoInviata;

	[NonSerialized] public static float tempoMaxFinestraInterpolazione = 0.1f;
	/// <summary>
	/// Static, so one value applies to every remote car at once.
	/// </summary>
	[NonSerialized] public static float maxDistanza = 5f;
	public MultiplayerExchangeParameters ultimoGhostInfo;
	public MultiplayerExchangeParameters penultimoGhostInfo;
	public float tempoUltimoAggiornamentoDati;
	public Vector3 targetPosition;
	public float targetVelocita;
	public Quaternion targetRotation;
	public float deltaT;
	public float sterzataDaSettare;
	public Vector3 relativePos;
	public Quaternion rotationPos;
	public float diffAngolo;
	public float diffAngoloMax90;
	public float distanzaDalPuntoGhost;
	public bool isPuntoAvanti;


	/// <summary>
	/// Caches sibling components and scene objects, and turns off the car's own automatic control
	/// so that only the received samples steer it.
	/// </summary>
	public virtual void Start() {
		try {
			auto = GetComponent<Auto>();
			engine = GetComponent<Engine>();
			specifiche = GetComponent<Specifiche>();
			player = GameObject.FindGameObjectWithTag("Player").GetComponent<Auto>();
			classificaManager = GameObject.Find("Classifica").GetComponent<ClassificaManager>();
			sterzataSorpasso = 45;
			if (auto != null) {
				auto.enableAutoControl = false;
			}
        } catch (Exception exc) {
            Debug.LogError("FormulaAngel-Error " + exc.TargetSite + " : " + exc.Message + " in IAAutoMulti.Start " + exc.StackTrace, this);
        }
	}

	public virtual void updateGhost(MultiplayerExchangeParameters mep) { 
        try {
			if (!Global.semaforoEnabled && !richiestaSemaforoInviata) {
				remoteControlled = true;
				transform.position = mep.position;
				transform.rotation = mep.rotation;
				listaAuto = GameObject.Find("ListaAuto").GetComponent<ListaAutoManager>().lista;
				// Starts at 1, not 0, so the request fires when every car in the list but one
				// reports remote control; with 4 cars, three flagged cars give i = 4.
				int i = 1;
				for (int j = 0; j < listaAuto.Length; j++) { 
					if (listaAuto[j].GetComponent<IAAutoMulti>() != null && listaAuto[j].GetComponent<IAAutoMulti>().remoteControlled) { 
						i++;
					}
				}
				if (i == listaAuto.Length) {
					richiestaSemaforoInviata = true;
					StartCoroutine (RaceManager.getInstance().attivaRichiestaSemaforo());
				}
			}

			// The first sample fills both slots, so the older slot is never null once data has
			// arrived.
			if (ultimoGhostInfo == null) { 
				ultimoGhostInfo = mep;
				penultimoGhostInfo = mep;
	        }
	        // A sample whose tempo is not newer than the stored one is dropped, so late or
	        // repeated packets cannot move the target backwards; only the arrival clock below is
	        // refreshed.
	        if (mep.tempo > ultimoGhostInfo.tempo) {
		        penultimoGhostInfo = ultimoGhostInfo;
		        ultimoGhostInfo = mep;
				auto.ultimoTempoMulti = mep.tempo;
			}
			tempoUltimoAggiornamentoDati = Time.realtimeSinceStartup;
        } catch (Exception exc) {
            Debug.LogError("FormulaAngel-Error " + exc.TargetSite + " : " + exc.Message + " in IAAutoMulti.updateGhost " + exc.StackTrace, this);
        }
    }


    public virtual void Update() {
        try {
			if (auto == null || !Global.semaforoVerde) {
				return;
			}


			distanzaDalPuntoGhost = Vector3.Distance(transform.position, ultimoGhostInfo.position);
			// Beyond maxDistanza (5 units) the car jumps to the received pose instead of chasing
			// it, and so has no distance or angle left to correct.
			if (distanzaDalPuntoGhost > maxDistanza) {
				transform.position = ultimoGhostInfo.position;
				transform.rotation = ultimoGhostInfo.rotation;
				distanzaDalPuntoGhost = 0;
			} 

			relativePos = ultimoGhostInfo.position - transform.position;
            // When the car sits exactly on the target, LookRotation has no direction to use, so
            // the current rotation stands in and the angle difference becomes zero.
            rotationPos = distanzaDalPuntoGhost > 0 ? Quaternion.LookRotation(relativePos) : transform.rotation;
            diffAngolo = Utility.aggiustaAngolo(rotationPos.eulerAngles.y - transform.rotation.eulerAngles.y);
            // A target at 90 degrees or more to either side runs 5% slower than the sender and any
            // other target 5% faster, so a sender speed of 100 becomes 95 or 105.
            engine.velocita = ultimoGhostInfo.velocita * ((Mathf.Abs(diffAngolo) >= 90 ) ? 0.95f : 1.05f);


			diffAngoloMax90 = Utility.aggiustaAngoloRiflettiMeno90A90(diffAngolo);
            // The steering correction grows with both angle and distance: a 30 degree difference
            // at distance 2 adds 30 * 2 / 20 = 3 to the sender's steering.
            auto.setSterzataIA(ultimoGhostInfo.sterzata + diffAngoloMax90 * distanzaDalPuntoGhost / 20f);

			// Slides the car along its local x axis toward the target; at 30 degrees and distance
			// 2 the rate is min(0.5, 2) = 0.5 units per second.
			auto.transform.Translate(Mathf.Min(Mathf.Sin(diffAngolo * Mathf.Deg2Rad), Mathf.Sign(diffAngolo) * distanzaDalPuntoGhost) * Time.deltaTime, 0f, 0f);

            auto.acceleraIA(ultimoGhostInfo.accelera);
            auto.frenaIA(ultimoGhostInfo.frena);

        } catch (Exception exc) {
            Debug.LogError("FormulaAngel-Error " + exc.TargetSite + " : " + exc.Message + " in IAAutoMulti.Update " + exc.StackTrace, this);
        }
	}

	public virtual void traguardoMulti(float[] info) {
		int classifica = (int)info[0];
		float tempo = info[1];
	}

}
