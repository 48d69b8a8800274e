/*
 * Keeps a car's on-screen and in-cockpit readouts in step with its Engine and Auto state, and
 * shows a split-time panel after checkpoints. Start caches the components and scene objects found
 * by name, and every other method relies on those references. Each LateUpdate calls UpdateAutoGui,
 * which writes rev bars, speed, gear, pedal lights, the rev needle angle, lap times and position.
 * updateGuiAfterCheckpoint is a coroutine that fills panelPosizioni with up to three rows, waits
 * updatePanelPosizioniAfter seconds, then hides the panel in a race or previews the next sector in
 * qualifying. That delay field is shared with updateGuiAfterCheckpointAvversari.
 */
#pragma warning disable 219
#pragma warning disable 168

[System.Serializable]
public class CarGuiDisplay : UnityEngine.MonoBehaviour{
    public Auto auto;

    public  Engine engine;

    public  ListaAutoManager listaAutoManager;

    public  UnityEngine.Transform GiroText;

    public  UnityEngine.Transform PanelGiro;

    public  UnityEngine.Transform TempoUltimo;

    public  UnityEngine.Transform TempoBest;

    public  UnityEngine.Transform PosizioneText;

    public  UnityEngine.Transform PanelPosizione;

    public  UnityEngine.Transform TempoAttuale;

    public  UnityEngine.GameObject Giri;

    public  UnityEngine.GameObject Velocita;

    public  UnityEngine.GameObject Marcia;

    /// <summary>
    /// Start reads this field but never assigns it, so it must already be set, for example in the
    /// inspector, or Start throws before finishing.
    /// </summary>
    public  UnityEngine.Transform cockpitAuto;

    public  UnityEngine.Transform PosizioneCockpitAuto;

    public  UnityEngine.Transform VelocitaCockpitAuto;

    public  UnityEngine.Transform MarciaCockpitAuto;

    public  UnityEngine.Transform GUI_Ufficiale;

    public  UnityEngine.Transform GUI_Ufficiale_IndicatoreGiri;

    public  UnityEngine.GameObject GUI_Ufficiale_Accelerazione;

    public  UnityEngine.GameObject GUI_Ufficiale_Frenata;

    public  UnityEngine.Transform GUI_Ufficiale_Velocita;

    public  UnityEngine.Transform GUI_Ufficiale_Marcia;

    /// <summary>
    /// Rest pose of the rev needle, captured once in Start so UpdateAutoGui can put the needle back
    /// there before rotating it each frame.
    /// </summary>
    public  UnityEngine.Vector3 original_GUI_Ufficiale_IndicatoreGiri_pos;

    public  UnityEngine.Quaternion original_GUI_Ufficiale_IndicatoreGiri_rot;

    public  ClassificaManager classificaManager;

    public  UnityEngine.GameObject panelPosizioni;

    /// <summary>
    /// Seconds the split-time panel stays up; overwritten on every updateGuiAfterCheckpoint call
    /// and read by updateGuiAfterCheckpointAvversari.
    /// </summary>
    public  float updatePanelPosizioniAfter;

    /// <summary>
    /// Resolves every reference by object name or child path; GameObject.Find returns null for a
    /// missing name, so a renamed object surfaces here as a NullReferenceException.
    /// </summary>
    public  virtual void Start(){
        auto = ((Auto)(this.GetComponent(typeof(Auto))));
        engine = ((Engine)(this.GetComponent(typeof(Engine))));
        listaAutoManager = ((ListaAutoManager)(UnityEngine.GameObject.Find("ListaAuto").GetComponent(typeof(ListaAutoManager))));
        GiroText = UnityEngine.GameObject.Find("GUI_Canvas").transform.Find("PanelGiro/GiroText");
        PanelGiro = UnityEngine.GameObject.Find("GUI_Canvas").transform.Find("PanelGiro");
        TempoUltimo = UnityEngine.GameObject.Find("GUI_Canvas").transform.Find("Panel/TempoUltimo");
        TempoBest = UnityEngine.GameObject.Find("GUI_Canvas").transform.Find("Panel/TempoBest");
        PosizioneText = UnityEngine.GameObject.Find("GUI_Canvas").transform.Find("PanelPosizione/PosizioneText");
        PanelPosizione = UnityEngine.GameObject.Find("GUI_Canvas").transform.Find("PanelPosizione");
        TempoAttuale = UnityEngine.GameObject.Find("GUI_Canvas").transform.Find("Panel/TempoAttuale");
        // These lookups depend on cockpitAuto being set, since Start does not assign it.
        PosizioneCockpitAuto = cockpitAuto.Find("Posizione");
        VelocitaCockpitAuto = cockpitAuto.Find("Velocita");
        MarciaCockpitAuto = cockpitAuto.Find("Marcia");
        GUI_Ufficiale = UnityEngine.GameObject.Find("GUI_Ufficiale").transform;
        GUI_Ufficiale_IndicatoreGiri = GUI_Ufficiale.Find("IndicatoreGiri");
        GUI_Ufficiale_Accelerazione = GUI_Ufficiale.Find("Accelerazione").gameObject;
        GUI_Ufficiale_Frenata = GUI_Ufficiale.Find("Frenata").gameObject;
        GUI_Ufficiale_Velocita = GUI_Ufficiale.Find("Velocita");
        GUI_Ufficiale_Marcia = GUI_Ufficiale.Find("Marcia");
        // Saved before anything rotates the needle, so this is its unrotated world pose.
        original_GUI_Ufficiale_IndicatoreGiri_pos = GUI_Ufficiale_IndicatoreGiri.position;
        original_GUI_Ufficiale_IndicatoreGiri_rot = GUI_Ufficiale_IndicatoreGiri.rotation;
        panelPosizioni = UnityEngine.GameObject.Find("PanelPosizioni");
        // The split panel starts hidden and only appears when a checkpoint coroutine turns it on.
        panelPosizioni.SetActive(false);
        classificaManager = ((ClassificaManager)(UnityEngine.GameObject.Find("Classifica").GetComponent(typeof(ClassificaManager))));
    }

    /// <summary>
    /// LateUpdate runs after the frame's Update calls, so the readouts show the engine values
    /// produced in that frame.
    /// </summary>
    public  virtual void LateUpdate(){
        this.UpdateAutoGui();
    }

    public  virtual void UpdateAutoGui(){
        // Rev fraction between minGiri and maxGiri, made floating-point by the 1F factor; with min
        // 1000, max 7000 and giri 4000 it is 0.5. Equal min and max make the division yield NaN or
        // infinity, which the needle code guards against.
        float autoGraphGiri = 1F * (engine.giri - engine.minGiri) / (engine.maxGiri - engine.minGiri);
        // Scales the fraction to the 15 bars with a half-bar offset: 0.5 gives 8.0, so bars 1 to 7
        // light; 0 gives 0.5, so none light; 1 gives 15.5, so all 15 light.
        var autoGraph_nRighe = ((autoGraphGiri * 15) + 0.5F);
        int ii = 1;
        while (ii <= 15) {
            // Bar ii shows a dot only when the scaled value is strictly greater than ii; children
            // IndGiri1 to IndGiri15 are looked up by name every frame.
            if (!(autoGraph_nRighe <= ii)) {
                ((UnityEngine.TextMesh)(cockpitAuto.Find("IndGiri" + ii).GetComponent(typeof(UnityEngine.TextMesh)))).text = ".";
            }
            else {
                ((UnityEngine.TextMesh)(cockpitAuto.Find("IndGiri" + ii).GetComponent(typeof(UnityEngine.TextMesh)))).text = string.Empty;
            }
            ++ii;
        }
        ((UnityEngine.TextMesh)(VelocitaCockpitAuto.GetComponent(typeof(UnityEngine.TextMesh)))).text = UnityEngine.Mathf.Round(engine.velocita) + string.Empty;
        ((UnityEngine.TextMesh)(MarciaCockpitAuto.GetComponent(typeof(UnityEngine.TextMesh)))).text = engine.marcia < 0 ? "R" : engine.marcia + string.Empty;
        // The pedal indicators simply mirror the engine's accelerate and brake flags.
        GUI_Ufficiale_Accelerazione.SetActive(engine.accelera);
        GUI_Ufficiale_Frenata.SetActive(engine.frena);
        // Restoring the saved pose first makes the rotation below absolute; without it, each
        // frame's RotateAround would add to the last one and the needle would spin.
        GUI_Ufficiale_IndicatoreGiri.position = original_GUI_Ufficiale_IndicatoreGiri_pos;
        GUI_Ufficiale_IndicatoreGiri.rotation = original_GUI_Ufficiale_IndicatoreGiri_rot;
        try {
            if (!float.IsNaN(GUI_Ufficiale_IndicatoreGiri.position.x) && !float.IsNaN(autoGraphGiri)) {
                // Turns the needle about the panel's origin on the world Z axis by minus 270
                // degrees times the rev fraction, so 0.5 gives -135 degrees; NaN inputs are
                // skipped and any exception is swallowed.
                GUI_Ufficiale_IndicatoreGiri.RotateAround(GUI_Ufficiale.position, UnityEngine.Vector3.forward, (-autoGraphGiri) * 270);
            }
        }
        catch (System.Exception e) {
        }
        ((UnityEngine.TextMesh)(GUI_Ufficiale_Velocita.GetComponent(typeof(UnityEngine.TextMesh)))).text = UnityEngine.Mathf.Round(engine.velocita) + string.Empty;
        ((UnityEngine.TextMesh)(GUI_Ufficiale_Marcia.GetComponent(typeof(UnityEngine.TextMesh)))).text = engine.marcia < 0 ? "R" : engine.marcia + string.Empty;
        ((UnityEngine.UI.Text)(GiroText.GetComponent(typeof(UnityEngine.UI.Text)))).text = auto.giro + "/" + Global.nGiri;
        // The last-lap time is written in multiplayer, and in single player only with one car or
        // in a race mode; otherwise the text keeps its old value.
        if (Global.multiplayerEnabled || !Global.multiplayerEnabled && (Global.nAutoSinglePlayer == 1 || Global.isGara)) {
            ((UnityEngine.UI.Text)(TempoUltimo.GetComponent(typeof(UnityEngine.UI.Text)))).text = Utility.FormatSeconds(auto.tempoUltimoGiro);
        }
        ((UnityEngine.UI.Text)(TempoBest.GetComponent(typeof(UnityEngine.UI.Text)))).text = Utility.FormatSeconds(auto.bestTempoGiro);
        // Before the finish the live position over the car count and the running lap time are
        // shown; afterwards the final position and the last lap time.
        if (!auto.garaFinita) {
            if (Global.isGara) {
                ((UnityEngine.UI.Text)(PosizioneText.GetComponent(typeof(UnityEngine.UI.Text)))).text = auto.posizione + "/" + listaAutoManager.lista.Length;
                ((UnityEngine.TextMesh)(PosizioneCockpitAuto.GetComponent(typeof(UnityEngine.TextMesh)))).text = "P" + string.Format("{0:000}", auto.posizione);
            }
            ((UnityEngine.UI.Text)(TempoAttuale.GetComponent(typeof(UnityEngine.UI.Text)))).text = Utility.FormatSeconds(auto.tempoAttualeGiro);
        }
        else {
            if (Global.isGara) {
                ((UnityEngine.UI.Text)(PosizioneText.GetComponent(typeof(UnityEngine.UI.Text)))).text = auto.posizioneFinale + string.Empty;
                ((UnityEngine.TextMesh)(PosizioneCockpitAuto.GetComponent(typeof(UnityEngine.TextMesh)))).text = "P" + string.Format("{0:000}", auto.posizioneFinale);
            }
            ((UnityEngine.UI.Text)(TempoAttuale.GetComponent(typeof(UnityEngine.UI.Text)))).text = Utility.FormatSeconds(auto.tempoUltimoGiro);
        }
        // A lone single-player car hides the position and lap panels; this runs every frame, so it
        // overrides anything else that shows them.
        if (Global.nAutoSinglePlayer == 1 && !Global.multiplayerEnabled) {
            PanelPosizione.gameObject.SetActive(false);
            PanelGiro.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reacts only to an opponent one place behind the player, on the same lap, whose current lap
    /// time is less than the player's plus updatePanelPosizioniAfter.
    /// </summary>
    public  virtual void updateGuiAfterCheckpointAvversari(Auto auto_, Pista.TipoTempo tipoTempo, float tempoRegistrato){
        var autoPlayer = ((Auto)(Global.autoPlayer.GetComponent(typeof(Auto))));
        if (auto_.posizione == autoPlayer.posizione + 1 && auto_.giro == autoPlayer.giro && !(auto_.tempoAttualeGiro >= autoPlayer.tempoAttualeGiro + updatePanelPosizioniAfter)) {
            if (panelPosizioni.activeSelf) {
            }
        }
    }

    /// <summary>
    /// As an iterator this runs nothing until started with StartCoroutine or enumerated;
    /// tempoRegistrato is the player's time at the checkpoint of sector tipoTempo.
    /// </summary>
    public  virtual System.Collections.IEnumerator updateGuiAfterCheckpoint(Pista.TipoTempo tipoTempo, float tempoRegistrato, float updatePanelPosizioniAfter_){
        // Stored in the field so the opponent check uses the same delay window.
        updatePanelPosizioniAfter = updatePanelPosizioniAfter_;
        // A race with a single car never shows the panel and ends the coroutine at once.
        if (Global.isGara && Global.nAutoSinglePlayer == 1) {
            panelPosizioni.SetActive(false);
            yield break;
        }
        // Sector whose best time is previewed after the wait: quarta leads to prima, prima to
        // seconda, and any other value to quarta.
        Pista.TipoTempo nextTipoTempo = default(Pista.TipoTempo);
        if (tipoTempo == Pista.TipoTempo.quarta) {
            nextTipoTempo = Pista.TipoTempo.prima;
        }
        else if (tipoTempo == Pista.TipoTempo.prima) {
            nextTipoTempo = Pista.TipoTempo.seconda;
        }
        else {
            nextTipoTempo = Pista.TipoTempo.quarta;
        }
        int numeroDiRigheGui = 0;
        // In a race no rows are filled, so the panel is hidden below; at quarta on lap 0 the wait
        // is also cut to zero.
        if (Global.isGara) {
            if (tipoTempo == Pista.TipoTempo.quarta && auto.giro == 0) {
                updatePanelPosizioniAfter = 0;
            }
        }
        else if (tipoTempo == Pista.TipoTempo.quarta && auto.giro == 1) {
            resetPanelPosizione();
            ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("Giro_TipoTempo").GetComponent(typeof(UnityEngine.UI.Text)))).text = Pista.getTipoTempoDescrByEnum(Pista.TipoTempo.quarta);
            ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P1").GetComponent(typeof(UnityEngine.UI.Text)))).text = "1";
            ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P1_Tempo").GetComponent(typeof(UnityEngine.UI.Text)))).text = Utility.FormatSeconds(classificaManager.getTempoIntertempoByPosizionePerQualifiche(1, Pista.TipoTempo.quarta));
            numeroDiRigheGui = 1;
        }
        else {
            // Otherwise the player's rank for this split is looked up in the qualifying
            // classification and shown as a fraction of nAutoSinglePlayer.
            var posizione = classificaManager.getPosizioneIntertempoPerQualifiche(tempoRegistrato, tipoTempo);
            ((UnityEngine.UI.Text)(PosizioneText.GetComponent(typeof(UnityEngine.UI.Text)))).text = posizione + "/" + Global.nAutoSinglePlayer;
            ((UnityEngine.TextMesh)(PosizioneCockpitAuto.GetComponent(typeof(UnityEngine.TextMesh)))).text = "P" + string.Format("{0:000}", posizione);
            resetPanelPosizione();
            ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("Giro_TipoTempo").GetComponent(typeof(UnityEngine.UI.Text)))).text = Pista.getTipoTempoDescrByEnum(tipoTempo);
            // Three rows: leader, gap and player when the player is behind; player, gap and the
            // next time when the player leads.
            numeroDiRigheGui = 3;
            var tempoMeno1 = default(float);
            // Leader's split time, used for the gap; it stays 0 when the player is first, where it
            // is not read.
            if (posizione > 1) {
                tempoMeno1 = classificaManager.getTempoIntertempoByPosizionePerQualifiche(1, tipoTempo);
            }
            // Classification time at the player's own rank; it is read only when the player leads,
            // as the row-3 time and for the gap.
            var tempoPiu1 = classificaManager.getTempoIntertempoByPosizionePerQualifiche(posizione, tipoTempo);
            for (int x = 1; x <= numeroDiRigheGui; x++) {
                if (x == 1) {
                    if (posizione == 1) {
                        ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x).GetComponent(typeof(UnityEngine.UI.Text)))).text = posizione + string.Empty;
                        ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x).GetComponent(typeof(UnityEngine.UI.Text)))).color = UnityEngine.Color.blue;
                        ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x + "_Tempo").GetComponent(typeof(UnityEngine.UI.Text)))).text = Utility.FormatSeconds(tempoRegistrato) + string.Empty;
                        ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x + "_Tempo").GetComponent(typeof(UnityEngine.UI.Text)))).color = UnityEngine.Color.blue;
                    }
                    else {
                        ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x).GetComponent(typeof(UnityEngine.UI.Text)))).text = "1";
                        ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x + "_Tempo").GetComponent(typeof(UnityEngine.UI.Text)))).text = Utility.FormatSeconds(classificaManager.getTopIntertempoPerQualifiche(tipoTempo));
                    }
                }
                else if (x == 2) {
                    // Gaps are rounded to milliseconds: leading with 30.000 against 30.250 shows
                    // 0.25; trailing with 31.1234 against a 30.0 leader shows 1.123 in red.
                    if (posizione == 1) {
                        ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x + "_Tempo").GetComponent(typeof(UnityEngine.UI.Text)))).text = (UnityEngine.Mathf.Round((tempoPiu1 - tempoRegistrato) * 1000) / 1000) + string.Empty;
                    }
                    else {
                        ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x + "_Tempo").GetComponent(typeof(UnityEngine.UI.Text)))).text = (UnityEngine.Mathf.Round((tempoRegistrato - tempoMeno1) * 1000) / 1000) + string.Empty;
                        ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x + "_Tempo").GetComponent(typeof(UnityEngine.UI.Text)))).color = UnityEngine.Color.red;
                    }
                }
                else if (x == 3) {
                    // Row 3 is labelled with the next rank when the player leads, otherwise with
                    // the player's own rank and time in blue.
                    if (posizione == 1) {
                        ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x).GetComponent(typeof(UnityEngine.UI.Text)))).text = posizione + 1 + string.Empty;
                        ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x + "_Tempo").GetComponent(typeof(UnityEngine.UI.Text)))).text = Utility.FormatSeconds(tempoPiu1) + string.Empty;
                    }
                    else {
                        ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x).GetComponent(typeof(UnityEngine.UI.Text)))).text = posizione + string.Empty;
                        ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x).GetComponent(typeof(UnityEngine.UI.Text)))).color = UnityEngine.Color.blue;
                        ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x + "_Tempo").GetComponent(typeof(UnityEngine.UI.Text)))).text = Utility.FormatSeconds(tempoRegistrato) + string.Empty;
                        ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x + "_Tempo").GetComponent(typeof(UnityEngine.UI.Text)))).color = UnityEngine.Color.blue;
                    }
                }
            }
        }
        // Panel height leaves one extra 30-unit slot beyond the rows plus 5: three rows give 125
        // and one row gives 65.
        if (numeroDiRigheGui == 0) {
            panelPosizioni.SetActive(false);
        }
        else {
            panelPosizioni.SetActive(true);
            int altezzaPannello = (numeroDiRigheGui + 1) * 30 + 5;
            UnityEngine.Vector2 PanelPosizioni_vector = ((UnityEngine.RectTransform)(panelPosizioni.GetComponent(typeof(UnityEngine.RectTransform)))).sizeDelta;
            PanelPosizioni_vector.y = altezzaPannello;
            ((UnityEngine.RectTransform)(panelPosizioni.GetComponent(typeof(UnityEngine.RectTransform)))).sizeDelta = PanelPosizioni_vector;
        }
        // The panel stays as drawn for the stored delay before the follow-up below.
        yield return new UnityEngine.WaitForSeconds(updatePanelPosizioniAfter);
        // A race hides the panel after the delay; qualifying replaces it with a one-row preview of
        // the next sector's top time.
        if (Global.isGara) {
            panelPosizioni.SetActive(false);
        }
        else {
            resetPanelPosizione();
            numeroDiRigheGui = 1;
            ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("Giro_TipoTempo").GetComponent(typeof(UnityEngine.UI.Text)))).text = Pista.getTipoTempoDescrByEnum(nextTipoTempo);
            ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P1").GetComponent(typeof(UnityEngine.UI.Text)))).text = "1";
            ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P1_Tempo").GetComponent(typeof(UnityEngine.UI.Text)))).text = Utility.FormatSeconds(classificaManager.getTempoIntertempoByPosizionePerQualifiche(1, nextTipoTempo));
            panelPosizioni.SetActive(true);
            int altezzaPannello = (numeroDiRigheGui + 1) * 30 + 5;
            UnityEngine.Vector2 PanelPosizioni_vector = ((UnityEngine.RectTransform)(panelPosizioni.GetComponent(typeof(UnityEngine.RectTransform)))).sizeDelta;
            PanelPosizioni_vector.y = altezzaPannello;
            ((UnityEngine.RectTransform)(panelPosizioni.GetComponent(typeof(UnityEngine.RectTransform)))).sizeDelta = PanelPosizioni_vector;
        }
    }

    /// <summary>
    /// Clears rows P1 to P6 and resets them to black, removing the blue and red highlights from
    /// earlier calls; every Px and Px_Tempo child must exist, although only rows 1 to 3 are filled
    /// here.
    /// </summary>
    public  virtual void resetPanelPosizione(){
        for (int x = 1; x <= 6; x++) {
            ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x).GetComponent(typeof(UnityEngine.UI.Text)))).text = string.Empty;
            ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x).GetComponent(typeof(UnityEngine.UI.Text)))).color = UnityEngine.Color.black;
            ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x + "_Tempo").GetComponent(typeof(UnityEngine.UI.Text)))).text = string.Empty;
            ((UnityEngine.UI.Text)(panelPosizioni.transform.Find("P" + x + "_Tempo").GetComponent(typeof(UnityEngine.UI.Text)))).color = UnityEngine.Color.black;
        }
    }
}
#pragma warning restore 219
#pragma warning restore 168
