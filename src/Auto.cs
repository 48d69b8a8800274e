/*
 * Simulates and renders one kart-style car, for both player and AI, and keeps its lap and
 * track-progress state. Start locates child transforms and sibling components (Engine, Specifiche,
 * CarGuiDisplay) and starts coroutines for ground alignment and sparks. Each FixedUpdate may run
 * the IAAuto routine, then swaps detail models by camera distance. It then turns the car with
 * speed-scaled steering, pushes the rigidbody toward the speed in Engine.velocita, broadcasts
 * state in multiplayer and checks whether the car is stuck. traguardo, checkPoint and
 * updateNextPIA are driven from outside and feed the lap times, the classification and
 * distanzaPistaPercorsa that FixedUpdate reads.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody), typeof(BoxCollider))]
[System.Serializable]
public class Auto : MonoBehaviour
{
    /// <summary>
    /// Raw steering input; FixedUpdate scales it by speed into sterzataModificata, which then turns
    /// the car by that many degrees per second of physics time.
    /// </summary>
    public float sterzata;
    public bool cambioAutomatico = true;
    public Transform ruotaFL;
    public Transform ruotaFR;
	public Transform ruoteRears;
    public Transform colliderFL;
	public Transform colliderFR;
	public Transform colliderRL;
	public Transform colliderRR;
    public bool tempoIniziato;
    public float orarioUltimoTraguardo;
    public float tempoAttualeGiro;
    public float tempoUltimoGiro;
    public float bestTempoGiro;
    public float tempoAttualeT1;
    public float tempoAttualeT2;
    public float tempoPrecedenteT1;
    public float tempoPrecedenteT2;
    public int ultimoCheckPoint;
    public float contaKM;
    public Engine engine;
    public Specifiche specifiche;
    public int checkPointsAlContrario;
    public int giro;
    public int posizione;
    public float sterzataModificata;
    /// <summary>
    /// Seconds since steering last restarted from zero; setSterzata and addToSterzata reset it to 0
    /// whenever the result is 0, and while it is below 0.1 FixedUpdate halves the steering, so a
    /// new turn starts softly.
    /// </summary>
    public float tempoUltimoInizioSterzata = 1;
    public float ultimaSterzataModificataGrafica;

	public bool enableAutoControl = true;

    public Transform lastPIA;
    public int lastPIAIndex;
    public Transform actualPIA;
    public int actualPIAIndex;
    public Transform nextPIA;
    public int nextPIAIndex;

    public int posizion;

    public Transform punta;

    public bool LDX = true; // Lasc in Dx
    public bool LSX = true; // Lasc in Sx
    public bool LDX_AUTO = true;
    public bool LSX_AUTO = true;
    public bool LADX = true;
    public bool LASX = true;
    public bool PDX = true;
    public bool PSX = true;
    public bool PISTADX = true;
    public bool PISTASX = true;

    /// <summary>
    /// Counters behind the flags above; convertiControlloriDaNABool sets each flag true when its
    /// counter is 0 or more, so Start's -1 values give false and its 0 values give true.
    /// </summary>
    public int LDX_N; // Lasc in Dx
    public int LSX_N; // Lasc in Sx
    public int LDX_AUTO_N = 0;
    public int LSX_AUTO_N = 0;
    public int LADX_N = 0;
    public int LASX_N = 0;
    public int PDX_N = 0;
    public int PSX_N = 0;
    public int PISTADX_N;
    public int PISTASX_N;

    /// <summary>
    /// Example: 100 units of completed waypoint segments, a current segment 20 long and the nose 5
    /// from actualPIA gives 100 + 20 - 5 = 115, so cars can be ranked by this value.
    /// </summary>
    public float distanzaPistaPercorsa;
    public float distanzaPistaPercorsaFinoAllultimoPIA;

    public SmoothFollow smoothCamera;

    public float timerAutoFerma;
    public Vector3 lastPosition = Vector3.zero;
    public bool enabledCheckIsFermaAndThenReset = true;

    public RaceManager raceManagerInstance;
    public float ultimoTempoMultiplayer = -1;
    public float sterzataPerGrafica;
    public Vector3 targetVelocity;
    public Vector3 velocity;
    public Vector3 velocityChange;

    public bool remoteControlled;

    public float orarioCaricamentoAuto;

    public bool richiestaSemaforoInviata = false;
    public float tempoUltimoAggiornamento = 0;
    public float deltaTempo;
    public float targetSterzata = 0;
    public float targetVelocita = 0;
    public Vector3 dampingVelocity = Vector3.zero;
    public float smoothTime;
    public Vector3 rotationVelocity = Vector3.zero;
    public Transform targetTransform;

    public ClassificaManager classificaManager;

    public GameObject DECISORE_P;
    public GameObject DECISORE_PSX;
    public GameObject DECISORE_PDX;
    public GameObject DECISORE_PSX2;
    public GameObject DECISORE_PDX2;
    public GameObject DECISORE_PSX3;
    public GameObject DECISORE_PDX3;
    public GameObject DECISORE_LASX;
    public GameObject DECISORE_LADX;
    public GameObject DECISORE_LSX;
    public GameObject DECISORE_LDX;

    public Transform colliderAuto;

    public ParticleSystem NebbiaAcqua;
    public GameObject LucePioggia;

    public bool garaFinita = false;
    public bool appenaRiposizionata = false;
    public int posizioneFinale;

    public Animator animatore;
    public Transform manubrio;
    public Transform cockpitAuto;
    public int layerMask;

    public CarGuiDisplay updateAutoGui;

    public GameObject carSparks;

    [System.NonSerialized]
    public static float distanzaModello1 = 15.0f;
    [System.NonSerialized]
    public static float distanzaModello2 = 35.0f;
    [System.NonSerialized]
    public static float distanzaModello3 = 60.0f;
    [System.NonSerialized]
    public static float distanzaModelloNone = 200.0f;
    [System.NonSerialized]
    public static float distanzaAltreDisabilitazioni = 50.0f;
    public Transform modello3d;
    public GameObject[] listaGameObjectDaDisabilitareADistanza;
    public GameObject f1;
    public GameObject f1_LP;
    public GameObject f1_VLP;
    public GameObject f1_VVLP;

    public Transform indicatore;

    public Transform cameraMain;
    public float ultimoTempoMulti = 0;
    public float tempoFineGara = -1;

    public float speed = 10.0f;
    public float gravity = 20.0f;
    public float maxVelocityChange = 10.0f;
    private bool grounded = false;

    public float velocitaPerCalcoloSterzata;

    /// <summary>
    /// Physics-step counter modulo Global.ratioAttesaPrestazioni; the AI routine runs only when it
    /// is 0, so a ratio of 3 runs it every third step.
    /// </summary>
    public int cicloUpdate = 0;

    public bool modelloAllegerito = false;
    public int modelloAllegeritoIndex = 0;

    public float distanzaDaCameraMain;

    public GameObject go;

    public virtual void  Start (){
        try{
            // The TestText object must exist when lap-time testing is on, or the lookup throws and
            // the catch below skips the rest of Start.
            if(testTempi) (GameObject.Find("TestText").GetComponent(typeof(TextMesh)) as TextMesh).text = "Test Tempi attivo!";

            this.GetComponent<AudioSource>().Play();
            engine = GetComponent(typeof(Engine)) as Engine;
            specifiche = GetComponent(typeof(Specifiche)) as Specifiche;

            garaFinita = false;

            modello3d = this.gameObject.transform.Find("modello3d");
            ruotaFL = this.gameObject.transform.Find("modello3d/f1/FLC");
            ruotaFR = this.gameObject.transform.Find("modello3d/f1/FRC");
            ruoteRears = this.gameObject.transform.Find("modello3d/f1/RearTyres");

            this.rigidbody.freezeRotation = true; // cosi' va sulle rampe, ruote attaccate a terra
            this.rigidbody.useGravity = false; // negative gravity

            // Waypoint chain starts at the finish area, with P_IA[0] as the current target and
            // P_IA[1] next, so MapConfigurator.P_IA needs at least two entries.
            lastPIA = GameObject.Find("TraguardoArea").transform;
            actualPIA = MapConfigurator.P_IA[0];
            actualPIAIndex = 0;
            nextPIA = MapConfigurator.P_IA[1];
            nextPIAIndex = 1;

            punta = this.gameObject.transform.Find("Punta");

            LDX = true;
            LSX = true;
            LADX = true;
            LASX = true;
            PDX = true;
            PSX = true;
            PISTADX = true;
            PISTASX = true;

            LDX_N = -1;
            LSX_N = -1;
            LDX_AUTO_N = 0;
            LSX_AUTO_N = 0;
            LADX_N = 0;
            LASX_N = 0;
            PDX_N = 0;
            PSX_N = 0;
            PISTADX_N = -1;
            PISTASX_N = -1;

            enabledCheckIsFermaAndThenReset = true;

            if(Global.multiplayerEnabled){
				raceManagerInstance = RaceManager.getInstance();
                
                richiestaSemaforoInviata = false;
				tempoUltimoAggiornamento = 0;
				targetSterzata = 0;
				targetVelocita = 0;
				dampingVelocity = Vector3.zero;
				smoothTime = 0.2f;
				rotationVelocity = Vector3.zero;
				targetTransform = this.transform;
			}

            classificaManager = (GameObject.Find("Classifica").transform.GetComponent(typeof(ClassificaManager)) as ClassificaManager);

            if(this.transform.Find("DecisoriNC/DECISORE_P")) this.DECISORE_P = this.transform.Find("DecisoriNC/DECISORE_P").gameObject;
            if(this.transform.Find("DecisoriNC/DECISORE_PSX")) this.DECISORE_PSX = this.transform.Find("DecisoriNC/DECISORE_PSX").gameObject;
            if(this.transform.Find("DecisoriNC/DECISORE_PDX")) this.DECISORE_PDX = this.transform.Find("DecisoriNC/DECISORE_PDX").gameObject;
            if(this.transform.Find("DecisoriNC/DECISORE_PSX2")) this.DECISORE_PSX2 = this.transform.Find("DecisoriNC/DECISORE_PSX2").gameObject;
            if(this.transform.Find("DecisoriNC/DECISORE_PDX2")) this.DECISORE_PDX2 = this.transform.Find("DecisoriNC/DECISORE_PDX2").gameObject;
            if(this.transform.Find("DecisoriNC/DECISORE_PSX3")) this.DECISORE_PSX3 = this.transform.Find("DecisoriNC/DECISORE_PSX3").gameObject;
            if(this.transform.Find("DecisoriNC/DECISORE_PDX3")) this.DECISORE_PDX3 = this.transform.Find("DecisoriNC/DECISORE_PDX3").gameObject;
            if(this.transform.Find("DecisoriNC/DECISORE_LASX")) this.DECISORE_LASX = this.transform.Find("DecisoriNC/DECISORE_LASX").gameObject;
            if(this.transform.Find("DecisoriNC/DECISORE_LADX")) this.DECISORE_LADX = this.transform.Find("DecisoriNC/DECISORE_LADX").gameObject;
            if(this.transform.Find("DecisoriNC/DECISORE_LSX")) this.DECISORE_LSX = this.transform.Find("DecisoriNC/DECISORE_LSX").gameObject;
            if(this.transform.Find("DecisoriNC/DECISORE_LDX")) this.DECISORE_LDX = this.transform.Find("DecisoriNC/DECISORE_LDX").gameObject;

            colliderAuto = this.transform.Find("ColliderAuto");
            colliderFL = this.transform.Find("ColliderFL");
            colliderFR = this.transform.Find("ColliderFR");
            colliderRL = this.transform.Find("ColliderRL");
            colliderRR = this.transform.Find("ColliderRR");

            NebbiaAcqua = (this.transform.Find("NebbiaAcqua").GetComponent(typeof(ParticleSystem)) as ParticleSystem);
            NebbiaAcqua.enableEmission = false;
            NebbiaAcqua.Play();

            LucePioggia = this.transform.Find("LucePioggia").gameObject;
            // The rain light is kept and turned on only when it is raining; otherwise it is
            // destroyed.
            if(LucePioggia && Global.piove) LucePioggia.SetActive(Global.piove);
            else Destroy(LucePioggia);

            animatore = (this.transform.Find("modello3d/f1").GetComponent(typeof(Animator)) as Animator);
            animatore.Play("sterzataBraccia", -1, 0f);

            manubrio = this.transform.Find("modello3d/f1/Manubrio");

            ultimaSterzataModificataGrafica = 0;

            cockpitAuto = this.transform.Find("CockpitAuto");

            ultimoCheckPoint = 0;

            // The best lap is stored per track under a key built from Global.pistaScelta, and only
            // the player car loads it.
            if(this.gameObject.tag == "Player")
                bestTempoGiro = PlayerPrefs.GetFloat("bestTempoGiro_" + Global.pistaScelta, 0);

            tempoUltimoInizioSterzata = 1;

            // Ground raycasts hit only the Pista and Terra layers, combined into one bit mask.
            int layerMaskPista = 1 << LayerMask.NameToLayer("Pista");
            int layerMaskTerra = 1 << LayerMask.NameToLayer("Terra");
            layerMask = layerMaskPista | layerMaskTerra;

            // Opponents use the player's CarGuiDisplay, so their split times reach the player's
            // screen through updateGuiAfterCheckpointAvversari.
            if(this.tag == "Player") updateAutoGui = (this.GetComponent(typeof(CarGuiDisplay)) as CarGuiDisplay);
            else updateAutoGui = (Global.autoPlayer.GetComponent(typeof(CarGuiDisplay)) as CarGuiDisplay);

            // Parenting the cockpit to the handlebar makes it follow the handlebar rotation that
            // FixedUpdate applies to the player.
            cockpitAuto.parent = manubrio;

            sterzata = 0;

            indicatore = this.transform.Find("Indicatore");

            cameraMain = GameObject.Find("CameraMain").transform;

            f1 = this.transform.Find("modello3d/f1").gameObject;
            f1_LP = this.transform.Find("modello3d/f1_LP").gameObject;
            f1_VLP = this.transform.Find("modello3d/f1_VLP").gameObject;
            f1_VVLP = this.transform.Find("modello3d/f1_VVLP").gameObject;

            carSparks = this.transform.Find("CarSparks").gameObject;

            // Camera anchors and gear sound are needed only on the player car. Only opponents get
            // the list of objects that FixedUpdate hides at distance, and FixedUpdate reads that
            // list only for them.
            if(this.tag != "Player") {
                Destroy(this.transform.Find("PosizioneCamera").gameObject);
                Destroy(this.transform.Find("PosizioneCameraMap").gameObject);
                Destroy(this.transform.Find("PosizioneCameraMirror").gameObject);
                Destroy(this.transform.Find("SuonoMarcia").gameObject);
                listaGameObjectDaDisabilitareADistanza = new GameObject[] { this.transform.Find("Nome").gameObject, carSparks.gameObject };
            }

            // Only the full-detail model starts visible, matching modelloAllegeritoIndex 0.
            f1_LP.SetActive(false);
            f1_VLP.SetActive(false);
            f1_VVLP.SetActive(false);
            modelloAllegeritoIndex = 0;

            if(Global.pistaInfo.is3d)
            {
                controllaPosizioneInclinazione(0);
                settaPosizioneInclinazione(0);
                // The player re-aligns to the ground twice as often as opponents, since the wait
                // is smoothDeltaTime times 0.5 instead of 1.0.
                StartCoroutine(controllaESettaPosizioneInclinazione(this.tag == "Player" ? 0.5f : 1.0f));
            }

            StartCoroutine(LanciaScintille());

            orarioCaricamentoAuto = Time.time;
        }
        catch(System.Exception e){
            // Any exception here is logged with its site and stack, and the remaining setup steps
            // are skipped.
            Debug.LogError("FormulaAngel-Error " + e.TargetSite + " : " + e.Message + " in Auto.Start " + e.StackTrace, this);
        }
    }

    /// <summary>
    /// Runs forever. A fresh raycast is taken only once every round(2 *
    /// Global.ratioAttesaRaycastPosizionamento) passes, so a ratio of 1.5 raycasts every third
    /// pass, while the car is eased toward the last result on every pass.
    /// </summary>
    public IEnumerator controllaESettaPosizioneInclinazione(float riduttoreAttesa){
        while(true){
            if(nVoltaControllato == 0) controllaPosizioneInclinazione(1);
            nVoltaControllato = (nVoltaControllato + 1) % Mathf.RoundToInt(2 * Global.ratioAttesaRaycastPosizionamento);
            settaPosizioneInclinazione(1);
            yield return new WaitForSeconds(Time.smoothDeltaTime * riduttoreAttesa);
        }
    }

    public int nVoltaControllato;

    public float hInclinazione;
    public Quaternion rotationInclinazione;

    [System.NonSerializedAttribute]
    public static bool testTempi = false;

    public virtual void  controllaPosizioneInclinazione( float riduttoreAttesa ){
        RaycastHit hit = Utility.getPistaTerrenoPosition( this.transform.position, layerMask );
        hInclinazione = hit.point.y; // dovrebbe funzionare anche se e' a 0
        // Removing the forward vector's component along the ground normal leaves a direction lying
        // in the ground plane. LookRotation then builds a rotation that keeps the car's heading
        // and aligns its up axis with the surface.
        Vector3 proj = transform.forward - Vector3.Dot(transform.forward, hit.normal) * hit.normal;
        rotationInclinazione = Quaternion.LookRotation(proj, hit.normal);
    }

    public virtual void  settaPosizioneInclinazione( float riduttoreAttesa ){
        // Adjustment happens only when the stored target rotation has a non-zero x component;
        // otherwise only the indicator is refreshed.
        if(rotationInclinazione.x != 0){ // sono fuori dal terreno

            {
                // The interpolation fraction is riduttoreAttesa * damping * deltaTime, for example
                // 1 * 10 * 0.02 = 0.2 of the remaining height gap per call. A factor of 0 leaves
                // the height unchanged.
                float h = Mathf.Lerp(this.transform.position.y, hInclinazione, riduttoreAttesa * damping * Time.deltaTime);

                var _pos = this.transform.position;
                _pos.y = h;
                this.transform.position = _pos;
            }

            // The car's own yaw replaces the target's, so ground alignment changes only pitch and
            // roll and never the steering direction.
            rotationInclinazione.eulerAngles = new Vector3(rotationInclinazione.eulerAngles.x, this.transform.rotation.eulerAngles.y, rotationInclinazione.eulerAngles.z);
            this.transform.rotation = Quaternion.Lerp(this.transform.rotation, rotationInclinazione, riduttoreAttesa * damping * Time.deltaTime);
        }
        fixIndicatore();
    }

    public virtual void  fixIndicatore (){
        Quaternion rotazioneIndicatore = indicatore.rotation;
        // The indicator always faces straight down and floats 10 units above the car, whatever the
        // car's tilt.
        rotazioneIndicatore.eulerAngles = new Vector3(90, 0, 0);
        indicatore.rotation = rotazioneIndicatore;
        indicatore.position = this.transform.position + Vector3.up * 10; // distanza indicatore dal cofano
    }

    public virtual void  traguardo (){
		// In multiplayer, only the local player's car times itself, and nothing is recorded after
		// the race is over.
		if((Global.multiplayerEnabled == false || this.tag == "Player") && garaFinita == false) {
			float time = Time.time;
			int prevGiro = giro;
			if(tempoIniziato == false) {
				tempoIniziato = true;
				orarioUltimoTraguardo = time;
				contaKM = 0;
                // The first crossing only starts the clock; the lap counter advances only with
                // more than one single-player car or in time testing.
                if(Global.nAutoSinglePlayer > 1 || testTempi) giro += 1;
			} else {
				// Crossings less than one second after the last one are ignored, so repeated
				// trigger hits on the line count once.
				if(time - orarioUltimoTraguardo > 1) {
                    tempoUltimoGiro = time - orarioUltimoTraguardo;
                    // A best time of 0 means none is set yet, so the first completed lap always
                    // becomes the best one; the player's best is saved at once.
                    if(bestTempoGiro == 0 || tempoUltimoGiro < bestTempoGiro) {
                        bestTempoGiro = tempoUltimoGiro;
                        if(this.gameObject.tag == "Player"){
                            PlayerPrefs.SetFloat("bestTempoGiro_" + Global.pistaScelta, bestTempoGiro);
                            PlayerPrefs.Save();
                        }
                    }
                    orarioUltimoTraguardo = time;
                    contaKM = 0;
                    if(Global.nAutoSinglePlayer > 1 || testTempi) giro += 1;
				if(testTempi) {
					Debug.Log("Giro n." + (giro - 1) + " diff " + Global.difficoltaScelta + "\nT1:" + tempoAttualeT1 + "\nT2:" + tempoAttualeT2 + "\nT3:" + tempoUltimoGiro);
              			// In time testing, difficulty is lowered to 0.9 for laps 4 and 5 and to
              			// 0.8 after that.
              			if(giro > 3 && giro <= 5) Global.difficoltaScelta = 90 * 0.01f;
                    			if(giro > 5) Global.difficoltaScelta = 80 * 0.01f;
				}
                    // The finished lap's splits move to the previous fields and the current ones
                    // restart at 0 for the new lap.
                    tempoPrecedenteT1 = tempoAttualeT1;
                    tempoPrecedenteT2 = tempoAttualeT2;
                    tempoAttualeT1 = 0;
                    tempoAttualeT2 = 0;
				}
			}
            
			// The counter reaches 1 at the first crossing, so with Global.nGiri = 3 it reads 4
			// when the third lap ends. That is why the multiplayer finish checks nGiri+1, and why
			// qualifying ends once giro passes 1.
			if(giro > prevGiro && Global.nAutoSinglePlayer > 1) {
				StartCoroutine(updateAutoGui.updateGuiAfterCheckpoint(Pista.TipoTempo.GIRO, tempoUltimoGiro, 5));
				if(Global.isGara == true){
					classificaManager.aggiungiAutoAlTraguardo(giro, this.gameObject);
					if(Global.multiplayerEnabled == true && this.tag == "Player" && giro == Global.nGiri+1) {
						fineGaraMulti(Time.realtimeSinceStartup - Global.orarioSemaforoVerde, true);
					}
				} 
				else if(!Global.isGara && giro > 1) 
					// bisogna terminare le qualifiche
					StartCoroutine(((GameObject.Find("Settings").GetComponent(typeof(SettingsManager)) as SettingsManager).fineQualifiche()));
			}
		}
    }

    public virtual void  fineGaraMultiRemoto ( float tempo  ){
		fineGaraMulti(tempo, false);
	}

    /// <summary>
    /// The local player announces its finish time to the others before recording it; remote
    /// finishes arrive through fineGaraMultiRemoto and are only recorded.
    /// </summary>
    public virtual void  fineGaraMulti ( float tempo, bool isPlayer  ){
		if(isPlayer){
			raceManagerInstance.BroadCastFineGara(tempo);
		}
		classificaManager.fineGaraMulti(tempo, isPlayer, this);
	}

    public virtual void  checkPoint ( int numero  ){
        // Split times are measured from the last line crossing. Numbers other than 1 and 2 store
        // no split and report the enum's zero value.
        float tempo = Time.time - orarioUltimoTraguardo;
        Pista.TipoTempo type = new Pista.TipoTempo();
        if(numero == 1) {
            tempoAttualeT1 = tempo;
            type = Pista.TipoTempo.T1;
        } else if(numero == 2) {
            tempoAttualeT2 = tempo;
            type = Pista.TipoTempo.T2;
        }

        if(this.tag == "Player") 
            StartCoroutine(updateAutoGui.updateGuiAfterCheckpoint(type, tempo, 10));
        else
            updateAutoGui.updateGuiAfterCheckpointAvversari(this, type, tempo);
    }

    public virtual void  OnCollisionEnter ( Collision collision  ){
        if(Global.multiplayerEnabled == false || this.gameObject.tag == "Player") {
        	// The heading of the relative velocity is compared with the car's heading. A
        	// difference over 90 degrees in magnitude cuts engine speed by 20%; otherwise speed
        	// rises by 5%. Example: 50 becomes 40 or 52.5.
        	if(Mathf.Abs(Utility.aggiustaAngolo(Quaternion.LookRotation(collision.relativeVelocity).eulerAngles.y - this.transform.rotation.eulerAngles.y)) > 90)
        		engine.velocita = engine.velocita * 0.8f;
        	else
        		engine.velocita = engine.velocita * 1.05f;
        }

        // Collisions still shake the phone after the multiplayer speed rule is skipped, but only
        // for the player before the race ends.
        if(this.gameObject.tag == "Player" && !garaFinita) Vibration.Vibrate(50);
    }

    public virtual Transform  updateNextPIA (){
        // The length of the segment just finished is added before the waypoints shift, so the
        // running total always covers every segment behind lastPIA.
        distanzaPistaPercorsaFinoAllultimoPIA = distanzaPistaPercorsaFinoAllultimoPIA + Vector3.Distance(lastPIA.transform.position, actualPIA.transform.position);

        lastPIA = actualPIA;

        lastPIAIndex = actualPIAIndex;
        actualPIA = nextPIA;
        actualPIAIndex = nextPIAIndex;

        nextPIAIndex = nextPIAIndex + 1;

        // The index wraps to the start of the list; with 4 waypoints, index 3 is followed by 4,
        // which becomes 0.
        if(nextPIAIndex > MapConfigurator.P_IA.Length - 1) nextPIAIndex = 0;

        nextPIA = MapConfigurator.P_IA[nextPIAIndex];

        return nextPIA;
    }

    public virtual void  checkIsFermaAndThenReset (){
        if(!enabledCheckIsFermaAndThenReset) return;

        // Compares with the nose position stored at the end of the previous FixedUpdate. Moving
        // less than 0.005 units outside the pit box counts as standing still, and any movement
        // resets the timer.
        if(Vector3.Distance(lastPosition, punta.transform.position) < 0.005f && !engine.inBox) {
            timerAutoFerma = timerAutoFerma + Time.deltaTime;
        } else {
            timerAutoFerma = 0;
        }

        // After more than 5 seconds stopped, a reset is allowed only if the car was not just
        // repositioned and is not driving against the checkpoints. The timer is cleared even when
        // the position check below declines to move it.
        if(timerAutoFerma > 5 && !appenaRiposizionata && checkPointsAlContrario == 0) {

            if(Vector3.Distance(this.gameObject.transform.position, lastPIA.transform.position) > 1 && giro > 0) /* cosi' perlomeno lo si mette sul rettilineo che si dovrebbe o spera di percorrere */
            {
                GameObject[] macchineDisponibili = (GameObject.Find("ListaAuto").GetComponent(typeof(ListaAutoManager)) as ListaAutoManager).lista;
                int parziale = 0;
                for(int i = 0; i < macchineDisponibili.Length; i++){
                    // The drop point starts 5 units past lastPIA along the segment and moves 5
                    // units further for each car whose collider contains the candidate point,
                    // tested in list order.
                    Vector3 posizioneCandidata = lastPIA.transform.position + (actualPIA.transform.position - lastPIA.transform.position).normalized * 5 + (actualPIA.transform.position - lastPIA.transform.position).normalized * 5 * parziale;
                    if(macchineDisponibili[i].transform.Find("ColliderAuto").collider.bounds.Contains(posizioneCandidata)) parziale++;
                }
                this.gameObject.transform.rotation = Quaternion.LookRotation(actualPIA.transform.position - lastPIA.transform.position);
                this.gameObject.transform.position = lastPIA.transform.position + (actualPIA.transform.position - lastPIA.transform.position).normalized * 5 + (actualPIA.transform.position - lastPIA.transform.position).normalized * 5 * parziale;
                appenaRiposizionata = true;
            }
            timerAutoFerma = 0;
        }
    }

    public virtual IEnumerator LanciaScintille(){
        while(true){
            // Sparks fire at random 15 to 120 second intervals, and only while the car moves and
            // the sparks object is active; FixedUpdate deactivates it for distant opponents.
            yield return new WaitForSeconds(Random.Range(15.0f, 120.0f));
            if(this.rigidbody.velocity.magnitude > 0.1f)
                if(carSparks.activeSelf)
                    (carSparks.GetComponent(typeof(ParticleSystem)) as ParticleSystem).Play();
        }
    }

    public virtual void  convertiControlloriDaNABool (){
        // Only the first eight flags are recomputed here; PISTADX and PISTASX keep their values.
        LDX = LDX_N >= 0;
        LSX = LSX_N >= 0;
        LDX_AUTO = LDX_AUTO_N >= 0;
        LSX_AUTO = LSX_AUTO_N >= 0;
        LADX = LADX_N >= 0;
        LASX = LASX_N >= 0;
        PDX = PDX_N >= 0;
        PSX = PSX_N >= 0;
    }

    /// <summary>
    /// Updates the Engine component that drives shifting and keeps this class's copy equal to it.
    /// </summary>
    public virtual void  setCambioAutomatico ( bool value  ){
        (GetComponent(typeof(Engine)) as Engine).cambioAutomatico = value;
        cambioAutomatico = value;
    }

    public virtual void  accelera ( bool value  ){
        // Player inputs are ignored while enableAutoControl is false. Throttle or brake input also
        // clears appenaRiposizionata, which makes the car eligible for another stuck reset.
        if(enableAutoControl) {
            engine.accelera = value;
            appenaRiposizionata = false;
        }
    }

    public virtual void  frena ( bool value  ){
        if(enableAutoControl) {
            engine.frena = value;
            appenaRiposizionata = false;
        }
    }

    public virtual void  setSterzata ( float value  ){
        if(enableAutoControl) sterzata = value;

        // Reaching exactly zero re-arms the soft start of the next turn. This check runs even when
        // the input itself was ignored.
        if(sterzata == 0){
            tempoUltimoInizioSterzata = 0;
        }
    }

    public virtual void  addToSterzata ( float value  ){
        if(enableAutoControl) sterzata = sterzata + value;

        if(sterzata == 0){
            tempoUltimoInizioSterzata = 0;
        }
    }

    public virtual void  marciaSu (){
        if(enableAutoControl)
            engine.marciaSu();
    }

    public virtual void  marciaGiu (){
        if(enableAutoControl)
            engine.marciaGiu();
    }

    /// <summary>
    /// Clears all inputs regardless of enableAutoControl.
    /// </summary>
    public virtual void  resetControlli (){
        sterzata = 0;
        engine.accelera = false;
        engine.frena = false;
    }

    public virtual void  inScia ( bool input  ){
        // Counts how many slipstream sources currently overlap the car, so entering two and
        // leaving one keeps inScia true.
        engine.inSciaN = engine.inSciaN + (input == false ? -1 : 1);
        engine.inScia = engine.inSciaN > 0;
    }

    public virtual void  inSciaN ( int input  ){
        engine.inSciaN = input;
        engine.inScia = engine.inSciaN > 0;
    }

    public float oldCameraDistance;
    public float oldCameraHeight;

    public virtual void  inBox ( bool input  ){
        engine.inBox = input;

        if(smoothCamera){
            // The normal camera distance and height are captured the first time, when the stored
            // distance is still 0. The box then uses distance 1 and height 6, and leaving it
            // restores the saved values.
            if(oldCameraDistance == 0){
                oldCameraDistance = smoothCamera.distance;
                oldCameraHeight = smoothCamera.height;
            }

            if(smoothCamera){
                smoothCamera.distance = input == false ? oldCameraDistance : 1;
                smoothCamera.height = input == false ? oldCameraHeight : 6;
            }
        }
    }

    /// <summary>
    /// The IA variants skip the enableAutoControl check, so AI input always applies.
    /// </summary>
    public virtual void  acceleraIA ( bool value  ){
        engine.accelera = value;
        appenaRiposizionata = false;
    }

    public virtual void  frenaIA ( bool value  ){
        engine.frena = value;
        appenaRiposizionata = false;
    }

    /// <summary>
    /// Does not touch tempoUltimoInizioSterzata, so AI steering does not re-arm the half-strength
    /// start of a turn.
    /// </summary>
    public virtual void  setSterzataIA ( float value  ){
        sterzata = value;
    }

    public virtual void  addToSterzataIA ( float value  ){
        sterzata = sterzata + value;
    }

    public virtual void  marciaSuIA (){
        engine.marciaSu();
    }

    public virtual void  marciaGiuIA (){
        engine.marciaGiu();
    }

    public virtual void FixedUpdate (){
        try {
            if(GetComponent(typeof(IAAuto)) != null)
               if(cicloUpdate == 0)
                  (GetComponent(typeof(IAAuto)) as IAAuto).routineIA();

            cicloUpdate = (int)((cicloUpdate + 1) % (Global.ratioAttesaPrestazioni));

            if(this.tag != "Player") {
                distanzaDaCameraMain = Vector3.Distance(cameraMain.position, transform.position);

                // Example: 70 units from the camera is above 60 and below 200, giving index 3 and
                // only f1_VVLP active.
                if(distanzaDaCameraMain > distanzaModelloNone) modelloAllegeritoIndex = 4;
                else if(distanzaDaCameraMain > distanzaModello3) modelloAllegeritoIndex = 3;
                else if(distanzaDaCameraMain > distanzaModello2) modelloAllegeritoIndex = 2;
                else if(distanzaDaCameraMain > distanzaModello1) modelloAllegeritoIndex = 1;
                else modelloAllegeritoIndex = 0;

                f1.SetActive(modelloAllegeritoIndex == 0);
                f1_LP.SetActive(modelloAllegeritoIndex == 1);
                f1_VLP.SetActive(modelloAllegeritoIndex == 2);
                f1_VVLP.SetActive(modelloAllegeritoIndex == 3);

                // The flag ensures the extra objects are toggled only when the 50-unit boundary is
                // crossed, not on every step.
                if(distanzaDaCameraMain > distanzaAltreDisabilitazioni){
                    if(modelloAllegerito == false){
                        modelloAllegerito = true;
                        foreach(GameObject g in listaGameObjectDaDisabilitareADistanza)
                            g.SetActive(false);
                    }
                } else if(modelloAllegerito == true){
                    modelloAllegerito = false;
                    foreach(GameObject g in listaGameObjectDaDisabilitareADistanza)
                        g.SetActive(true);
                }
            }
            
    		// Timing, steering and propulsion run only after the green light; before it the car is
    		// not driven.
    		if(Global.semaforoVerde == true) {
                
                if(tempoIniziato) tempoAttualeGiro = Time.time - orarioUltimoTraguardo;

    			sterzataModificata = sterzata;
                if(engine.velocita != 0){
        			// maggiore e' la velocita minore e' la sterzata
        			// calcolo affinato della sterzata
                    velocitaPerCalcoloSterzata = Mathf.Abs(engine.velocita);
                    // Steering is computed from the speed capped at 90% of maxSpeed, so steering
                    // does not shrink further above that speed.
                    if(velocitaPerCalcoloSterzata > (0.9f * specifiche.maxSpeed)) velocitaPerCalcoloSterzata = (0.9f * specifiche.maxSpeed);

                    // With maxSpeed 100, speed 5 gives 5/10 = 0.5 of the input. Speed 10 gives
                    // -(10-120)/110 = 1.0, speed 50 gives 70/110 ≈ 0.64, and anything from 90 up
                    // gives 30/110 ≈ 0.27. Steering is therefore weak when crawling, peaks at a
                    // tenth of top speed and then fades.
                    if(Mathf.Abs(engine.velocita) < (0.1f * specifiche.maxSpeed)) sterzataModificata = sterzata * velocitaPerCalcoloSterzata / (0.1f * specifiche.maxSpeed);
                    else sterzataModificata = sterzata * -1 * (velocitaPerCalcoloSterzata - 1.2f * specifiche.maxSpeed) / (1.1f * specifiche.maxSpeed);

                    if(sterzataModificata != 0) {
                        if(tempoUltimoInizioSterzata < 0.1f) sterzataModificata *= 0.5f;

                        tempoUltimoInizioSterzata += Time.fixedDeltaTime;

                        // Multiplying by the sign of the speed turns the car the other way when
                        // reversing.
                        transform.Rotate(0, Mathf.Sign(engine.velocita) * sterzataModificata * Time.fixedDeltaTime, 0);
                    }

    				// Uses the same /5 scale as targetVelocity, so contaKM adds the world distance
    				// the speed implies; it restarts at each line crossing.
    				float spazioPercorso = Mathf.Abs(engine.velocita) * Time.fixedDeltaTime / 5;
    				contaKM += spazioPercorso;
        		}

                // Graphic steering keeps 90% of the previous value and takes 10% of the new one,
                // clamped to ±90. From 0 toward 30 it reads 3, then 5.7, and so on.
                sterzataPerGrafica = Mathf.Max(Mathf.Min(Mathf.Lerp(sterzataModificata, ultimaSterzataModificataGrafica, 0.9f), 90f), -90f);
                ultimaSterzataModificataGrafica = sterzataPerGrafica;

                // Target velocity points along the car's forward or back axis with magnitude
                // |velocita|/5.
                targetVelocity = transform.TransformDirection(Mathf.Sign(engine.velocita) < 0 ? Vector3.back : Vector3.forward) * Mathf.Abs(engine.velocita) / 5;
                velocity = this.rigidbody.velocity;
                velocityChange = (targetVelocity - velocity);

                // The per-step change is capped at maxVelocityChange on each horizontal axis, for
                // example a needed +15 becomes +10. Zeroing y leaves vertical motion to the ground
                // alignment. VelocityChange mode applies the change regardless of mass.
                velocityChange.x = Mathf.Clamp(velocityChange.x, -maxVelocityChange, maxVelocityChange);
                velocityChange.z = Mathf.Clamp(velocityChange.z, -maxVelocityChange, maxVelocityChange);
                velocityChange.y = 0;

                this.rigidbody.AddForce(velocityChange, ForceMode.VelocityChange);

                // Wheels turn and spin only while the full-detail model is visible; front wheels
                // show a third of the graphic steering angle.
                if(modelloAllegeritoIndex == 0){
                    ruotaFL.localRotation = Quaternion.AngleAxis(sterzataPerGrafica / 3.0f, Vector3.up);
    				ruotaFR.localRotation = Quaternion.AngleAxis(sterzataPerGrafica / 3.0f, Vector3.up);

                    ruotaFL.GetChild(0).Rotate(engine.velocita * 145 * Time.fixedDeltaTime, 0, 0);
                    ruotaFR.GetChild(0).Rotate(engine.velocita * 145 * Time.fixedDeltaTime, 0, 0);

                    ruoteRears.Rotate(engine.velocita * 145 * Time.fixedDeltaTime, 0, 0);
                }
    		}
    		
            // calcolo distanza percorsa dall'auto per classifica ia; va bene sia con player che senza
            distanzaPistaPercorsa = distanzaPistaPercorsaFinoAllultimoPIA + Vector3.Distance(actualPIA.transform.position, lastPIA.transform.position) - Vector3.Distance(punta.transform.position, actualPIA.transform.position);
            if(Global.multiplayerEnabled && this.tag == "Player"){
                MultiplayerExchangeParameters mep = new MultiplayerExchangeParameters();

                // Race time is 0 before the green light and real time since the green light after
                // it; the state is sent on every physics step.
                mep.tempo = Global.semaforoVerde == false ? 0 : Time.realtimeSinceStartup - Global.orarioSemaforoVerde;
                mep.position = this.transform.position;
                mep.rotation = this.transform.rotation;
                mep.sterzataGomma = ruotaFL.localRotation;
                mep.velocita = engine.velocita;
                mep.distanzaPistaPercorsa = distanzaPistaPercorsa;
                mep.sterzataModificata = sterzataModificata;
                mep.sterzata = sterzata;
                mep.accelera = engine.accelera;
                mep.frena = engine.frena;

                raceManagerInstance.BroadCastInfo(mep);
            }

            // The stuck check must run before lastPosition is updated, because it compares the
            // nose with its position from the previous step.
            checkIsFermaAndThenReset();
            lastPosition = punta.transform.position;

            if(this.tag == "Player"){
                // Maps graphic steering to the animation's normalized time: 0 gives 0.5, +90 gives
                // 162/180 = 0.9 and -90 gives 0.1.
                animatore.Play("sterzataBraccia", -1, (90+ultimaSterzataModificataGrafica*0.8f)/180);
                if(manubrio) manubrio.localRotation = Quaternion.AngleAxis(ultimaSterzataModificataGrafica, Vector3.back);
            }

            // 28-02-2014 fix reset velocita'!
            // A car whose engine reports more than 5 but whose rigidbody barely moves is treated
            // as blocked, and its engine speed is zeroed so it cannot keep building force against
            // the obstacle.
            if(Mathf.Abs(engine.velocita) > 5) if(this.rigidbody.velocity.magnitude < 0.2f) engine.velocita = 0;

            fixIndicatore();
    		grounded = false;

            // nebbia acqua
            if(Mathf.Abs(engine.velocita) > specifiche.maxSpeed / 10.0f && Global.piove) NebbiaAcqua.enableEmission = true;
            else NebbiaAcqua.enableEmission = false;
        } catch(System.Exception e) {
            Debug.LogError("FormulaAngel-Error " + e.TargetSite + " : " + e.Message + " in Auto.FixedUpdate " + e.StackTrace, this);
        }
    }

    /// <summary>
    /// Shared by every car as the rate multiplier in settaPosizioneInclinazione.
    /// </summary>
    [System.NonSerialized]
    public static float damping = 10.0f;

}
