/*
 * Runs a five-light start countdown. Once Global.semaforoEnabled is set, it times from the first
 * enabled frame and lights one lamp per second with a beep. At six seconds it turns all lamps off,
 * sets Global.semaforoVerde and records when that happened, then deactivates itself after 6.3
 * seconds. In single player with one car, or with the bypass flag, it goes green at once.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Semaforo: MonoBehaviour {
    public float tempoIniziale;
    public GameObject[] semaforo;
    public GameObject[] semaforoAcc;
    public GameObject[] semaforoPista;
    public GameObject[] semaforoAccPista;
    public float tempo;

    public virtual void Start() {
        // -1 means the countdown has not started; Update swaps it for Time.time on the first
        // enabled frame.
        tempoIniziale = -1;
    }
    public virtual void Update() {
        if (!Global.multiplayerEnabled) {
            // This check runs before semaforoEnabled, so the skip also works when the countdown
            // never starts.
            if (Global.nAutoSinglePlayer == 1 || Global.bypassaSemaforo) {
                Global.semaforoVerde = true;
                this.gameObject.SetActive(false);
                Global.orarioSemaforoVerde = Time.realtimeSinceStartup;
            }
        }
        if (Global.semaforoEnabled) {
            if (tempoIniziale == -1) {
                tempoIniziale = Time.time;
            }
            tempo = Time.time - tempoIniziale;
            // Each lamp fires once because cambiaSemaforo deactivates semaforo[x]; at tempo 2.5
            // lamp 0 is already off, so lamp 1 fires.
            if ((tempo > 1) && (tempo < 6) && (semaforo[0].activeSelf)) {
                cambiaSemaforo(0);
            }
            else if ((tempo > 2) && (tempo < 6) && (semaforo[1].activeSelf)) {
                cambiaSemaforo(1);
            }
            else if ((tempo > 3) && (tempo < 6) && (semaforo[2].activeSelf)) {
                cambiaSemaforo(2);
            }
            else if ((tempo > 4) && (tempo < 6) && (semaforo[3].activeSelf)) {
                cambiaSemaforo(3);
            }
            else if ((tempo > 5) && (tempo < 6) && (semaforo[4].activeSelf)) {
                cambiaSemaforo(4);
            }
            else if (tempo > 6 && tempo < 6.3f && !Global.semaforoVerde) {
                spegniTutti();
            }
            else if (tempo > 6.3f) {
                this.gameObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// The track arrays are optional and null ones are skipped, but any that are set need an entry
    /// at x.
    /// </summary>
    public virtual void cambiaSemaforo(int x) {
        semaforo[x].SetActive(false);
        semaforoAcc[x].SetActive(true);
        if (semaforoPista != null) {
            semaforoPista[x].SetActive(false);
        }
        if (semaforoAccPista != null) {
            semaforoAccPista[x].SetActive(true);
        }
        ((AudioSource)GameObject.Find("BeepSemaforo1").GetComponent(typeof(AudioSource))).Play();
    }


    public virtual void spegniTutti() {
        ((AudioSource)GameObject.Find("BeepSemaforo2").GetComponent(typeof(AudioSource))).Play();
        for (int a = 0; a < 5; a++) {
            semaforo[a].SetActive(true);
            semaforoAcc[a].SetActive(false);
            if (semaforoPista != null) {
                semaforoPista[a].SetActive(true);
            }
            if (semaforoAccPista != null) {
                semaforoAccPista[a].SetActive(false);
            }
        }
        Global.semaforoVerde = true;
        // This stores realtimeSinceStartup, not the Time.time used for the countdown.
        Global.orarioSemaforoVerde = Time.realtimeSinceStartup;
    }
}
