/*
 * Packs a car's state into a fixed 66-byte layout with BinaryWriter and reads it back with
 * BinaryReader from a given offset. Both methods must keep the same field order.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// The state of a car that the player sends to the room every physics step, to and from bytes.
/// </summary>
[System.Serializable]
public class MultiplayerExchangeParameters
{
	public float tempo;
	public Vector3 position;
	public Quaternion rotation;
	public Quaternion sterzataGomma;
	public float velocita;
	public float distanzaPistaPercorsa;
	public float sterzataModificata;
	public float sterzata;
	public bool accelera;
	public bool frena;

	public byte[] toByteArray()
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter w = new BinaryWriter(stream);
		// Sixteen 4-byte floats followed by two one-byte bools: 64 + 2 = 66 bytes.
		foreach (float f in new float[] { tempo, position.x, position.y, position.z, rotation.x, rotation.y, rotation.z, rotation.w,
			sterzataGomma.x, sterzataGomma.y, sterzataGomma.z, sterzataGomma.w, velocita, distanzaPistaPercorsa, sterzataModificata, sterzata })
			w.Write(f);
		w.Write(accelera);
		w.Write(frena);
		return stream.ToArray();
	}

	public static MultiplayerExchangeParameters fromByteArray(byte[] dati, int inizio)
	{
		// inizio skips leading bytes. RaceManager passes 1 to skip the message type byte, so an
		// INFO message is 67 bytes long.
		BinaryReader r = new BinaryReader(new MemoryStream(dati, inizio, dati.Length - inizio));
		MultiplayerExchangeParameters mep = new MultiplayerExchangeParameters();
		mep.tempo = r.ReadSingle();
		mep.position = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		mep.rotation = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		mep.sterzataGomma = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		mep.velocita = r.ReadSingle();
		mep.distanzaPistaPercorsa = r.ReadSingle();
		mep.sterzataModificata = r.ReadSingle();
		mep.sterzata = r.ReadSingle();
		mep.accelera = r.ReadBoolean();
		mep.frena = r.ReadBoolean();
		return mep;
	}
}
