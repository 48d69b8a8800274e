/*
 * Drives a computer-controlled car through the public routineIA method, which does nothing until
 * Start has cached the components, auto control is off and Global.semaforoVerde is set. Each call
 * rewrites the braking, top speed and acceleration values in Specifiche and a steering factor,
 * from arcade catch-up and Global.difficoltaScelta. It then steers toward auto.actualPIA and
 * decides whether to brake from the current angle and the corner ahead. Next it overrides steering
 * from the dirt and side flags on Auto, and ends by setting accelerate and brake. OnDisable
 * restores the base Specifiche values and gives control back through auto.enableAutoControl.
 */
using UnityEngine;

public class IAAuto : MonoBehaviour{

	public Auto auto;
	public Engine engine;
	public Specifiche specifiche;
	public Auto player;
	public float lastAngolo = 0;
	public float tempoUltimo = 0;
	public bool deveFrenare = false;
	public float modSterzata = 0;
	public float aSpazio = 0;
	public float pSpazio = 0;
	public float modDistanza = 0;
	public ClassificaManager classificaManager;
	public float sterzataSorpasso = 0;
	/// <summary>
	/// A value of -1 means no side is chosen yet. Otherwise it holds 0 or 1, drawn at random and
	/// kept until PDX and PSX are both set.
	/// </summary>
	public int isSorpassoDestra = -1;
	
	/// <summary>
	/// FindGameObjectWithTag and Find return null when nothing matches, so the scene needs a
	/// Player-tagged car and an object named Classifica, or Start throws.
	/// </summary>
	void Start(){
		auto = (Auto)GetComponent(typeof(Auto));
		engine = (Engine)GetComponent(typeof(Engine));
		specifiche = (Specifiche)GetComponent(typeof(Specifiche));
		
		player = (Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto));
		classificaManager = (ClassificaManager)GameObject.Find("Classifica").GetComponent(typeof(ClassificaManager));
		
		sterzataSorpasso = 45f;
		
		if(auto)auto.enableAutoControl = false;
		
	}

	public void routineIA(){

		if(!(auto) || auto.enableAutoControl || !Global.semaforoVerde){
			
			return;
		}
		
		deveFrenare = false;
		
		
		if(Global.arcade){
			
			modDistanza = 0f;
		
		
			// Both distances are fractions of the track length, so modDistanza is positive when
			// the player is further along.
			aSpazio = auto.distanzaPistaPercorsa/classificaManager.lunghezzaTracciato;
			pSpazio = player.distanzaPistaPercorsa/classificaManager.lunghezzaTracciato;
			
			
			modDistanza = pSpazio-aSpazio;//se il player è davanti devo andare più forte
			
			// Only values above 1 are cut to 1; negative values keep their size.
			if((!(modDistanza<=1)) && modDistanza!=0) modDistanza = Mathf.Sign(modDistanza);
			
			// For a player 0.3 ahead, this gives frenata = base + 70 + 36 and modSterzata = 1.6.
			specifiche.frenata = (int) (specifiche.frenataNonModificata + 70f + (modDistanza*30f*4));//sono in frenata
			modSterzata = 1.3f+modDistanza/4f*4;//sono in sterzata
			
			if(Mathf.Abs(modDistanza) < 0.018055556f || engine.inScia) modDistanza = 0;
			else{
				
				// Mathf.Sign returns 1 for zero, so this maps |m| < 0.5 to ±0.5, 0.5 ≤ |m| < 1 to
				// ±1 and |m| ≥ 1 to m itself. For example, 0.3 becomes 0.5 and -0.7 becomes -1.
				modDistanza =  Mathf.Sign(modDistanza)*( (Mathf.Sign(Mathf.Abs(modDistanza)))+(1)+(Mathf.Sign(Mathf.Abs(modDistanza)-0.5f))+(1)  )/4f + ((((Mathf.Sign(Mathf.Abs(modDistanza)-1f)))+(1))/2f)*Mathf.Sign(modDistanza)*(Mathf.Abs(modDistanza)-1f);
			}
			
			specifiche.maxSpeed = (int) (specifiche.maxSpeedNonModificata + (modDistanza*50f) );//aumento la velocità massimma così da recuperare velocemente
			specifiche.a = specifiche.aNonModificata + (modDistanza*50f);//accelero di più
			
			
			// Floors keep the catch-up from making the car too slow: top speed stays at or above
			// two thirds of its base.
			if(specifiche.frenata<1) specifiche.frenata = 50;
			if(modSterzata < 1) modSterzata = 1;
			if(specifiche.maxSpeed < specifiche.maxSpeedNonModificata*0.66f) specifiche.maxSpeed = (int) (specifiche.maxSpeedNonModificata*0.66f);
			if(specifiche.a<25) specifiche.a = 25;
			
		}
		else{
			
			specifiche.frenata = specifiche.frenataNonModificata+70;
			modSterzata = 1.3f;
			specifiche.maxSpeed = specifiche.maxSpeedNonModificata;
			specifiche.a = specifiche.aNonModificata;
			
		}
		
		// Difficulty scales both values before a random offset from Utility.rnd is added, so each
		// car differs a little on every call.
		specifiche.frenata = (int) (specifiche.frenata*Global.difficoltaScelta);
		modSterzata = modSterzata*Global.difficoltaScelta;
		
		specifiche.frenata = (int) (specifiche.frenata+Utility.rnd(0,10));
		modSterzata = modSterzata+Utility.rnd(0,0.2f);
		specifiche.a = specifiche.a+Utility.rnd(0,2);
		
		Vector3 norm = auto.actualPIA.transform.position - transform.position;//vettore che unisce me alla prox racchetta (in un piano 2d)
		Quaternion target = Quaternion.LookRotation(norm);
		// Yaw difference between the car's heading and the direction to the current waypoint.
		float angolo = target.eulerAngles.y - transform.rotation.eulerAngles.y;//angolo tra le due racchette
		
		angolo = Utility.aggiustaAngolo(angolo);
		
		// Brakes on a turn sharper than 60 degrees, unless speed is at most a sixth of top speed.
		if(!(Mathf.Abs(angolo)<=60) && !(engine.velocita<=specifiche.maxSpeed/6)) deveFrenare = true;
		
		int sterratoTOT = Utility.limitaA01(engine.sterratoFL)+Utility.limitaA01(engine.sterratoFR)+Utility.limitaA01(engine.sterratoRL)+Utility.limitaA01(engine.sterratoRR);
		// With one or two wheels on dirt, the steering angle is forced to ±45.
		if(sterratoTOT>0 && sterratoTOT<=2) angolo = Mathf.Sign(angolo)*45f;
		
		// Angles under 0.5 degrees give no steering, which avoids jitter.
		float tempSterzata = Mathf.Abs(angolo)>=0.5f? angolo*4 : 0;
		
		auto.setSterzataIA(tempSterzata*modSterzata);
		
		
		
		float distanzaPre = Vector3.Distance(auto.actualPIA.transform.position, transform.position);
		
		norm = auto.nextPIA.transform.position - auto.actualPIA.transform.position;//proietto la direzione m-tp
		target = Quaternion.LookRotation(norm);//la convert in angoli
		Vector3 normTemp = auto.actualPIA.transform.position - auto.transform.position;//proietto la direzione tra me e la mia racchetta principale
		Quaternion tTemp = Quaternion.LookRotation(normTemp);//la converto in angoli
		// Turn still needed at the waypoint: the angle between the next segment and the line from
		// the car to that waypoint.
		float angoloPre = target.eulerAngles.y - tTemp.eulerAngles.y;//quantè l'angolo che devo fare
		angoloPre = Utility.aggiustaAngolo(angoloPre);//lo aggiusto così da rovare in verso
		
		
		angoloPre *= 1.3f;//aggiungo un po' di sterzata così da anticipare la sterzata
		if(!(Mathf.Abs(angoloPre)<=90)) angoloPre = Mathf.Sign(angoloPre)*90f;
		
		// Example: maxSpeed 200, angoloPre 39 after scaling, modSterzata 1.3 and distance 40 give
		// 200·0.567·1.3·0.9·0.83 ≈ 110.
		float velPreMax = specifiche.maxSpeed*(1-(Mathf.Abs(angoloPre)/90))*modSterzata*0.9f*(distanzaPre>=50?1.2f:0.83f);
		float distanzaPreMax = (engine.velocita-velPreMax)/specifiche.frenata*0.5f;
		
		// Continuing the example, at speed 150 with frenata 200 the limit is (150−110)/200·0.5 ≈
		// 0.1. Since 40/100 is not below it, the car does not brake.
		if(!(engine.velocita<=velPreMax)) if(!(distanzaPre/100f>=distanzaPreMax)) deveFrenare = true;
		
		
		
		
		// This reduction touches only the overtaking steering below, because the main steering is
		// already set.
		if(!(engine.velocita<=specifiche.maxSpeed*0.6f))modSterzata = modSterzata*0.9f;
		
		
		
		
		
		// Dirt steering takes priority over all overtaking logic.
		if(sterratoTOT>0){
			if(auto.LDX) auto.setSterzataIA(30f*modSterzata);
			else if(auto.LSX)auto.setSterzataIA(-30f*modSterzata);
		}
		else{
		
		if(!((Auto)Global.autoPlayer.GetComponent(typeof(Auto))).garaFinita){
		
		if(!auto.PDX && !auto.PSX){
			
			if(isSorpassoDestra==-1) isSorpassoDestra  = Random.Range(0,2);
			
			if(isSorpassoDestra == 1){//sorpasso destra
				
				// The side tried first needs LADX and LDX_AUTO, plus either LDX or a speed below a
				// quarter of top speed. If neither side qualifies, the car brakes.
				if((auto.LDX || !(engine.velocita >= specifiche.maxSpeed/4f)) && auto.LADX && auto.LDX_AUTO){
					auto.setSterzataIA(sterzataSorpasso*modSterzata);
				}
				else if((auto.LSX || !(engine.velocita >= specifiche.maxSpeed/4f)) && auto.LASX && auto.LSX_AUTO){
					auto.setSterzataIA((-1)*sterzataSorpasso*modSterzata);
				}
				else deveFrenare = true;
				
			}
			else{//sorpasso sinistra
				
				if((auto.LSX || !(engine.velocita >= specifiche.maxSpeed/4f)) && auto.LASX && auto.LSX_AUTO){
					auto.setSterzataIA((-1)*sterzataSorpasso*modSterzata);
				}
				else if((auto.LDX || !(engine.velocita >= specifiche.maxSpeed/4f)) && auto.LADX && auto.LDX_AUTO){
					auto.setSterzataIA(sterzataSorpasso*modSterzata);
				}
				else deveFrenare = true;
				
				
			}
			
		}
		else if(auto.PDX && !auto.PSX){
			
			if((auto.LDX || !(engine.velocita >= specifiche.maxSpeed/4f)) && auto.LADX && auto.LDX_AUTO){
				auto.setSterzataIA(sterzataSorpasso*modSterzata);
			}
			else if((auto.LSX || !(engine.velocita >= specifiche.maxSpeed/4f)) && auto.LASX && auto.LSX_AUTO){
				auto.setSterzataIA((-1)*sterzataSorpasso*modSterzata);
			}
			else deveFrenare = true;
		}
		else if(!auto.PDX && auto.PSX){
			
			if((auto.LSX || !(engine.velocita >= specifiche.maxSpeed/4f)) && auto.LASX && auto.LSX_AUTO){
				auto.setSterzataIA((-1)*sterzataSorpasso*modSterzata);
			}
			else if((auto.LDX || !(engine.velocita >= specifiche.maxSpeed/4f)) && auto.LADX && auto.LDX_AUTO){
				auto.setSterzataIA(sterzataSorpasso*modSterzata);
			}
			else deveFrenare = true;
			
		}
		else isSorpassoDestra = -1;
		}
		
		
		
		else if(auto.LADX && !auto.LASX && auto.LDX) auto.setSterzataIA(sterzataSorpasso*0.25f*modSterzata);
		else if(!auto.LADX && auto.LASX && auto.LSX) auto.setSterzataIA(-sterzataSorpasso*0.25f*modSterzata);
		
		}
		
		
		// When braking is wanted and speed is -1 or lower, both pedals are released.
		if(deveFrenare && !(engine.velocita<=-1)){
			auto.acceleraIA(false);
			auto.frenaIA(true);
		}
		else if(deveFrenare && !(engine.velocita>-1)){
			auto.acceleraIA(false);
			auto.frenaIA(false);
		}
		else{
			auto.acceleraIA(true);
			auto.frenaIA(false);
		}
		
	}
	
	public void OnEnable(){
		if(auto) auto.enableAutoControl = false;
	}

	public void OnDisable(){
		if(auto){
			// Resets the Specifiche values so this script's changes don't carry over when the car
			// returns to auto control.
			auto.resetControlli();
			
			auto.enableAutoControl = true;
			
			specifiche.maxSpeed = specifiche.maxSpeedNonModificata;
			specifiche.frenata = specifiche.frenataNonModificata;
			specifiche.a = specifiche.aNonModificata;
		}
	}
	
}
