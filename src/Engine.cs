/*
 * Simulates a car's drivetrain each physics step from the accelera and frena inputs. It reads
 * ratios and limits from Specifiche and updates velocita through acceleration, coasting, braking,
 * reverse, off-track and pit-lane drag. It shifts gears when the gearbox is automatic, then
 * derives giri and the engine audio pitch. Each ratio row holds an acceleration percent at [0] and
 * a top-speed percent at [1].
 */
using UnityEngine;

[System.Serializable]
public class Engine : MonoBehaviour
{
	public int giri;
	public int accel;
	public int carico;
	public float velocita;
	public int marcia;
	public bool accelera;
	public bool frena;
	public float tempoVZero;
	public string indGiri1;
	public string indGiri2;
	public string cambia;
	public int minGiri;
	public int maxGiri;
	public float velocitaPrec;
	public bool sterrato;
	public int sterratoFL;
	public int sterratoFR;
	public int sterratoRL;
	public int sterratoRR;
	public bool cambioAutomatico;
	public bool inBox;
	public int inSciaN;
	public bool inScia;
	public float oldPitch;
	[System.NonSerialized]
	public static int attrito = 10;
	[System.NonSerialized]
	public static int attritoSterrato = 50;
	[System.NonSerialized]
	public static int attritoBox = 50;
	[System.NonSerialized]
	public static int limiteBox = 100;
	[System.NonSerialized]
	public static float accelerazioneDopoVMax = 2;
	public AudioSource suonoMarcia;
	public Auto auto;
	public Engine()
	{
		marcia = 1;
		indGiri1 = string.Empty;
		indGiri2 = string.Empty;
		cambia = string.Empty;
	}
	public void Start()
	{
		sterratoFL = 1;
		sterratoFR = 1;
		sterratoRL = 1;
		sterratoRR = 1;
		suonoMarcia = (transform.Find("SuonoMarcia").GetComponent("AudioSource") as AudioSource);
		auto = (GetComponent("Auto") as Auto);
	}
	public void FixedUpdate()
	{
		if (accelera)
		{
			accel = 1;
		}
		
		if (!frena && !accelera)
		{
			accel = 0;
		}
		
		var rapporti = (GetComponent("Specifiche") as Specifiche).rapporti;
		var maxSpeed = (GetComponent("Specifiche") as Specifiche).maxSpeed;
		var ca = (GetComponent("Specifiche") as Specifiche).a;
		var cf = (GetComponent("Specifiche") as Specifiche).frenata;
		var numeroMarce = (GetComponent("Specifiche") as Specifiche).maxMarce;
		minGiri = (GetComponent("Specifiche") as Specifiche).minGiri;
		maxGiri = (GetComponent("Specifiche") as Specifiche).maxGiri;
		var a = 0.0f;
		var vmax = 0.0f;
		var vmaxMarcia_2 = 0.0f;
		// Gear g reads row g-1; ratio {40, 60} with a 20 and maxSpeed 300 gives a 8 and vmax 180.
		// vmaxMarcia_2 is the previous gear's top speed, used for downshifts.
		if (marcia > 0)
		{
			a = (rapporti[marcia - 1][0] * ca) / 100;
			vmax = (rapporti[marcia - 1][1] * maxSpeed) / 100;
			if (marcia > 1)
			{
				vmaxMarcia_2 = (rapporti[marcia - 2][1] * maxSpeed) / 100;
			}
			else
			{
				vmaxMarcia_2 = 0;
			}
			
		}
		
		// Slipstream above half of maxSpeed: one car behind adds 1% acceleration and 5% top speed,
		// and two or more add 2% and 10%.
		if (inSciaN > 0 && !(velocita <= maxSpeed / 2f))
		{
			a *= 1 + 0.01f * Mathf.Min(inSciaN, 2);
			vmax *= 1 + 0.05f * Mathf.Min(inSciaN, 2);
		}
		
		// When speed is more than 1 above this gear's limit, the limit becomes last step's speed,
		// so the acceleration step does not clamp the car down.
		if (!(velocita <= vmax + 1))
		{
			vmax = velocitaPrec;
		}
		
		if (accelera && marcia < 1)
		{
			marcia = 1;
		}
		
		if (accelera && marcia > 0)
		{
			if (!(velocita >= vmax))
			{
				velocita = velocita + (a * Time.deltaTime);
				if (!(velocita <= vmax))
				{
					velocita = vmax;
				}
				
			}
			else
			{
				// Only top gear keeps gaining past its limit, at accelerazioneDopoVMax per second.
				if (marcia == numeroMarce)
				{
					velocita = velocita + (accelerazioneDopoVMax * Time.deltaTime);
				}
				
			}
			
		}
		
		if (!accelera && !frena && velocita != 0)
		{
			// Coasting loses attrito*v/50 per second, for example 10*100/50 = 20 at speed 100;
			// speeds below 0.1 in size then snap to 0.
			velocita = velocita - (attrito * (velocita / 50) * Time.deltaTime);
		}
		
		if (!(Mathf.Abs(velocita) >= 0.1f))
		{
			velocita = 0;
		}
		
		if (frena && !(velocita >= 0) && marcia > 0)
		{
			marcia = -1;
		}
		
		if (frena && !(velocita <= 0))
		{
			velocita = velocita - (cf * Time.deltaTime);
			if (!(velocita >= 0))
			{
				velocita = 0;
			}
			
		}
		
		// Holding the brake at a standstill in a forward gear for more than 0.4 seconds selects
		// reverse (-1); any other state resets the timer.
		if (frena && velocita == 0 && marcia >= 1)
		{
			tempoVZero += Time.deltaTime;
			if (!(tempoVZero <= 0.4f))
			{
				marcia = -1;
			}
			
		}
		else
		{
			tempoVZero = 0;
		}
		
		// In reverse, braking drives velocita negative at first gear's rate, down to minus first
		// gear's top speed.
		if (frena && marcia == -1)
		{
			a = (rapporti[0][0] * ca) / 100f;
			vmax = (rapporti[0][1] * maxSpeed) / 100f;
			if (!(Mathf.Abs(velocita) >= Mathf.Abs(vmax)))
			{
				velocita = velocita - (a * Time.deltaTime);
				if (!(Mathf.Abs(velocita) <= Mathf.Abs(vmax)))
				{
					velocita = -vmax;
				}
				
			}
			
		}
		
		// Off-track drag applies only above a third of maxSpeed. Each wheel flag is clamped by
		// Utility.limitaA01 and averaged over four, so two wheels off give half of
		// attritoSterrato.
		if (!(velocita == 0 || velocita <= maxSpeed / 3))
		{
			if (sterratoFL + sterratoFR + sterratoRL + sterratoRR > 0)
			{
				velocita = velocita - (Mathf.Sign(velocita) * (Utility.limitaA01(sterratoFL) + Utility.limitaA01(sterratoFR) + Utility.limitaA01(sterratoRL) + Utility.limitaA01(sterratoRR)) / 4 * Mathf.Sign(velocita) * attritoSterrato * (velocita / 50) * Time.deltaTime);
			}
			
		}
		
		// In the pit box, speeds above limiteBox lose attritoBox*v/50 per second.
		if (inBox && !(velocita <= limiteBox))
		{
			velocita = velocita - (attritoBox * (velocita / 50) * Time.deltaTime);
		}
		
		if (cambioAutomatico)
		{
			// Shifts up when speed is within 1% of this gear's vmax, and down when it falls more
			// than 5% below the previous gear's top speed.
			if (marcia < numeroMarce && !((vmax - velocita) / vmax >= 0.01f))
			{
				marciaSu();
			}
			
			if (marcia > 0 && !((velocita - vmaxMarcia_2) / vmaxMarcia_2 >= -0.05f))
			{
				marciaGiu();
			}
			
		}
		
		// vmax is still 0 when marcia is not positive and the reverse block did not run; first
		// gear's top speed then keeps the rpm division defined.
		if (vmax == 0)
		{
			vmax = (rapporti[0][1] * maxSpeed) / 100f;
		}
		
		// Example: speed 90 against vmax 180 with maxGiri 18000 gives 9000, which is then clamped
		// to minGiri..maxGiri.
		giri = (int)(maxGiri * Mathf.Abs(velocita) / Mathf.Abs(vmax));
		if (giri > maxGiri)
		{
			giri = maxGiri;
		}
		
		if (giri < minGiri)
		{
			giri = minGiri;
		}
		
		velocitaPrec = velocita;
		// The 18000 fallback keeps the pitch division defined. Pitch rises from 1 at zero rpm to 3
		// at maxGiri, rounded to one decimal, so 9000 of 18000 gives 2.
		if (maxGiri == 0)
		{
			maxGiri = 18000;
		}
		
		(GetComponent("AudioSource") as AudioSource).pitch = Mathf.Round((Mathf.Min(1f * giri / maxGiri * 2, 2f) + 1) * 10) / 10;
	}
	public void marciaSu()
	{
		var maxMarce = (GetComponent("Specifiche") as Specifiche).maxMarce;
		if (marcia < maxMarce)
		{
			marcia++;
			// Vibration is only for a player-tagged car whose race is not finished; downshifts
			// also play suonoMarcia.
			if (gameObject.tag == ("Player") && auto && !auto.garaFinita)
			{
				Vibration.Vibrate(10);
			}
			
		}
	}
	public void marciaGiu()
	{
		if (marcia > 1)
		{
			marcia--;
			if (gameObject.tag == ("Player") && auto && !auto.garaFinita)
			{
				suonoMarcia.Play();
				Vibration.Vibrate(10);
			}
			
		}
	}
}
