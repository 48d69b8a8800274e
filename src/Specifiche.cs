using UnityEngine;
using System;

[System.Serializable]
public class Specifiche : MonoBehaviour {

	public GameObject testoOb;

    public int maxGiri = 18000;
	public int minGiri = 2000;

	public float a = 50;//accelerazione
	public float aNonModificata = 50;

	public int giri;

	public int accel;

	/// <summary>
	/// The collision manager derives its speed thresholds from this value as maxSpeed/33 and
	/// maxSpeed/8.
	/// </summary>
	public int maxSpeed = 330; // km/h
	public int maxSpeedNonModificata = 330;

	public int maxMarce = 8;// numero marce
	public int frenata = 100; // N. O.
	public int frenataNonModificata = 100;

	//rapporti: primo valore-> velocità in percentuale di spostamento per giro motore -> restituzione energia 
	//		    secondo valore-> n.o. per spostamento della barra delle marce
	public int[][] rapporti = new int[][] {
		new int[] {83, 23},
		new int[] {100, 36},
		new int[] {100, 45},
		new int[] {100, 61},
		new int[] {70, 71},
		new int[] {50, 79},
		new int[] {30, 88},
		new int[] {13, 100}
	}; // in N.O.
	
	

}
