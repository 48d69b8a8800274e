/*
 * Periodically checks the space around the parent car for opponents and writes the results into
 * its Auto component as -1/0 flags. Start caches the parent's Auto, Engine and Specifiche and the
 * race order kept by the object named "Classifica". LateUpdate then calls UpdateColliders about
 * every ten smoothed frames. That method tests probe bounds against nearby cars' colliders, checks
 * the side probes against the track layer, looks for slipstream, and finally lets Auto convert the
 * flags.
 */
using UnityEngine;
using System;


[System.Serializable]
public class SorpassoCollisionManagerLightShared : MonoBehaviour {

	/// <summary>
	/// Single-bit mask for the "Pista" layer, used by the on-track test.
	/// </summary>
	public int layerMask;

	public Auto auto;
	public Engine engine;
	public Specifiche specifiche;
	public ClassificaManager classificaManager;
	public float ultimoUpdate;//in secondi

	public int numeroAutoDaControllare = 3;

	/// <summary>
	/// This car's speed minus that of the last opponent examined ahead; positive when this car is
	/// faster.
	/// </summary>
	public float diffVelocita;

	/// <summary>
	/// Divisors of maxSpeed that choose the front probe: with maxSpeed 330, speeds below 10 use the
	/// third variant, and a gap of at least 41.25 uses the second.
	/// </summary>
	[System.NonSerialized]
	public static float fixDistanze1 = 33f;
	[System.NonSerialized]
	public static float fixDistanze2 = 8f;

	void Start() {
		auto = transform.parent.GetComponent(typeof(Auto)) as Auto;
		engine = transform.parent.GetComponent(typeof(Engine)) as Engine;
		specifiche = transform.parent.GetComponent(typeof(Specifiche)) as Specifiche;
		classificaManager = GameObject.Find("Classifica").GetComponent(typeof(ClassificaManager)) as ClassificaManager;
		ultimoUpdate = Time.time; // Update collider dopo 10 smoothDeltaTime
		layerMask = 1 << LayerMask.NameToLayer("Pista");
	}

	void LateUpdate() {
		float tempoCorrente = Time.time;
		// At 60 fps smoothDeltaTime is about 0.0167 s, so updates run roughly every 0.17 s.
		if(tempoCorrente > (ultimoUpdate + (10 * Time.smoothDeltaTime))) {
			UpdateColliders();
		}
	}
	
	public void UpdateColliders(){
		ultimoUpdate = Time.time;
		
		Transform colliderAvversario;
		int i;

		GameObject decisore;
		bool colpitoPSX = false, colpitoPDX = false;
		
		if(classificaManager.classifica.Length > 0) {
		
			numeroAutoDaControllare = 4-Global.riduttoreNumeroAutoDaControllare;//riduce il numero di controlli necessari
			
			colpitoPSX = colpitoPDX = false;
			// Positions are 1-based and map to index i-1. At position 5 with 3 to check, i runs 4,
			// 3, 2. The leader's loop reaches only its own place, so it tests nothing.
			for ( i = Mathf.Max(auto.posizione-1,1); i>=Mathf.Max(auto.posizione-numeroAutoDaControllare,1); i--){ //dalle auto piu avanti
				if ( (i!=auto.posizione) ){
					colliderAvversario = ((Auto)classificaManager.classifica[i-1].GetComponent(typeof(Auto))).colliderAuto;
					
					diffVelocita = (engine.velocita - ((Engine)classificaManager.classifica[i-1].GetComponent(typeof(Engine))).velocita);
					
					decisore = (engine.velocita>=(specifiche.maxSpeed/fixDistanze1)) 
												? 
											((diffVelocita>=specifiche.maxSpeed/fixDistanze2) ? 
																			auto.DECISORE_PSX2 
																			:
																			auto.DECISORE_PSX
																		)
											:
											auto.DECISORE_PSX3;

					//Mi sa che spesso qualcuno prova a prendere colliderAvversario.parent e mi crasha il gioco qui dentro
					if( colliderAvversario != null && colliderAvversario.parent.gameObject != gameObject)
						if(decisore.renderer.bounds.Intersects(colliderAvversario.collider.bounds)){
							 colpitoPSX = true;
						}
				
					if( colliderAvversario != null && colliderAvversario.parent.gameObject != gameObject)
						if((decisore == auto.DECISORE_PSX2 ? auto.DECISORE_PDX2 : decisore == auto.DECISORE_PSX ? auto.DECISORE_PDX : auto.DECISORE_PDX3).renderer.bounds.Intersects(colliderAvversario.collider.bounds)){
							 colpitoPDX = true;
						}
				}
			}
			
			auto.PSX_N = !colpitoPSX ? 0 : -1;
			auto.PDX_N = !colpitoPDX ? 0 : -1;
			
			
			//queste due possono riguardare anche auto meno avanti in classifica (solo quelle nelle posizioni maggiori)
			
			colpitoPSX = colpitoPDX = false;
			// Covers places behind and ahead, capped at the list length: at position 5 of 10, i
			// runs 8 down to 2.
			for ( i=Mathf.Min(auto.posizione+numeroAutoDaControllare,classificaManager.classifica.Length); i>=Mathf.Max(auto.posizione-numeroAutoDaControllare,1); i-- ){
				if ( (i!=auto.posizione) ){
					colliderAvversario = ((Auto)classificaManager.classifica[i-1].GetComponent(typeof(Auto))).colliderAuto;
					
									
					if( colliderAvversario != null && colliderAvversario.parent.gameObject != gameObject)
						if(auto.DECISORE_LASX.renderer.bounds.Intersects(colliderAvversario.collider.bounds)){
							 colpitoPSX = true;
						}
				
					if( colliderAvversario != null && colliderAvversario.parent.gameObject != gameObject)
						if(auto.DECISORE_LADX.renderer.bounds.Intersects(colliderAvversario.collider.bounds)){
							 colpitoPDX = true;
						}
				}
			}
			
			auto.LASX_N = !colpitoPSX ? 0 : -1;
			auto.LADX_N = !colpitoPDX ? 0 : -1;
		
			
			//controllo se sto dentro alla pista
			if(auto.DECISORE_LDX)
				auto.LDX_N = !Utility.checkIfInsidePista(auto.DECISORE_LDX.transform.position, layerMask) ? -1 : 0;

			if(auto.DECISORE_LSX)
				auto.LSX_N = !Utility.checkIfInsidePista(auto.DECISORE_LSX.transform.position, layerMask) ? -1 : 0;

			//controllo sugli slot superiori per la scia
			bool scia = false;
			// Index posizione-2 is the car one place ahead; the car two ahead is tried only if
			// that gave no slipstream.
			if( auto.posizione>1) 
				scia = sciaCheck(classificaManager.classifica[auto.posizione-2].transform);
			if(auto.posizione>2 && scia==false ) 
				scia = sciaCheck(classificaManager.classifica[auto.posizione-3].transform);

			auto.inSciaN(!scia ? 0 : 1);
			
			// Called last, after every flag above is set.
			auto.convertiControlloriDaNABool();
		}
	}

	public virtual bool sciaCheck(Transform avversario) {
		// Slipstream needs the opponent within 30 units and this car within 10 degrees of the line
		// straight behind it, a dot product above about 0.985.
		if(Vector3.Distance(avversario.position, transform.position)<=30){
			float coseno = Mathf.Cos(10 * Mathf.Deg2Rad); 
			Vector3 direzioneAver = (transform.position-avversario.position).normalized; //da avversario
																						//verso me
			return Vector3.Dot(-avversario.forward, direzioneAver)>coseno;
		}
		return false;
	}
}
