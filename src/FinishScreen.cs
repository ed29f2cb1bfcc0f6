/*
 * Shows the end-of-run results page. On start it builds the Flash-based screen, adds the run's
 * bonus to stored biomass, counts the try, saves storage and reports biomass to achievements. The
 * animation is a chain of completion callbacks. The screen fade-in starts the professor, the
 * professor's end starts the counters and fillers, and the first filler's end drives three flask
 * stages in turn before the bonus panel. OnUpdate keeps the flask loops running, stops the looping
 * counter sound once every counter has finished, and treats Escape like Continue. OnDestroy
 * removes the background fill and unloads both SWF files.
 */
using UnityEngine;
using pumpkin.events;
using pumpkin.display;
using pumpkin.text;

/// <summary>
/// Окно отображающее результаты игры
/// </summary>
public class FinishScreen : PageGUI
{
    private GameObject _backgroundFill;

    private MovieClip _finishScreen;
    private TextField _levelLabel;
    private TextField _altLevelLabel;
    private BarGUI _expaBar;
    private MovieClip _flask;

    private MovieClip _professor;
    private MovieClip _professor_haha;

    private MovieClip[] _forcer = new MovieClip[3];

    /// <summary>
    /// Looping counter sound started in _Anim_State0. It stays null until then, which is why
    /// OnUpdate checks it before stopping it.
    /// </summary>
    private Track _trackCounter;

    private BlockNumberCounterGUI _distanceNumberCounter;
    private BlockNumberCounterGUI _trapsNumberCounter;
    private BlockNumberCounterGUI _clonesNumberCounter;

    protected override void OnAwake()
    {
        base.OnAwake();
    }

    /// <summary>
    /// Init runs before Save, so the added bonus, the new try count and any distance record are
    /// part of the saved state. Saving first would leave them out.
    /// </summary>
    protected void OnStart()
    {
        SetPagePosition(Vector2.zero);
		Init();

        // Сохраняем игру
        Reference.storage.Save();
        // Сохраняем достижение
        Reference.achievement.SetAchievement("groupBiomassCollector", Reference.storage.biomassa);
        Reference.achievement.TryAgainSend();

		// The background fill is optional. The instance is kept so OnDestroy can remove it along
		// with the page.
		if (Reference.level.backgroundFill != null)
		    _backgroundFill = Instantiate(Reference.level.backgroundFill, new Vector3(0, 0, 250), Quaternion.identity) as GameObject;

        // Опускаем камеру
		Reference.cameraFollow.CameraSlideDown();
    }

    private void OnUpdate()
    {
        // Checked every frame, so these flask loops restart as soon as they stop and play
        // continuously.
        var waveAnim2 = GET(_flask, "wave_anim2");
        if (waveAnim2 != null && !waveAnim2.isPlaying)
            waveAnim2.play();

        var flowAnim = GET(_flask, "flow_anim");
        if (flowAnim != null && !flowAnim.isPlaying)
            flowAnim.play();

        // The looping counter sound stops only when all three counters have finished animating.
        // The isPlay check keeps Stop from being called again on later frames.
        if (_trackCounter != null && _trackCounter.isPlay && !_distanceNumberCounter.isAnimationPlaying && !_trapsNumberCounter.isAnimationPlaying && !_clonesNumberCounter.isAnimationPlaying)
            _trackCounter.Stop();

        // Escape passes null for the sender and the event; the handler reads neither.
        if (Input.GetKeyDown(KeyCode.Escape))
            _ContinueButton_Click_Event(null, null);
    }

    private void Init()
    {
        GUIManager.PlaySoundNotChannel("GUI_" + name + "_Show", AudioOption.NONE);

        var sp = Reference.storage;

        _finishScreen = CreateMC("FinishScreen.swf", "FinishScreen", isSupportingUISoftMask:true);
        _finishScreen.stopAll();
        SetSnap(_finishScreen, Side.CENTER_HORIZONTAL, 0);
        SetSnap(_finishScreen, Side.CENTER_VERTICAL, 100);

        SetSnap(GET("*/professor/professor"), Side.DOWN, -300);

        // First link of the animation chain: once the screen reaches "main", _Anim_State_Professor
        // runs.
        PlayFromTo(_finishScreen, "fadeIn", "main", _Anim_State_Professor);

        // Неоновые лучи под колбой
        PlayFromTo(GET("*/tubing"), "_START", "_END");

        // Растягивание заднего фона
        _ScaleXY(GET("*/background/backgroundContainer"), Reference.gui.uniswfScreen, Vector2.one * -640);

        // Инициализация базовых элементов
        _levelLabel = GET<TextField>("*/flask/container/levelLabel/levelLabel");
        _altLevelLabel = GET<TextField>("*/flask/xpPanel/altLevelLabel");

        _flask = GET("*/flask/container");

        _professor = GET("*/professor/professor");
        _professor_haha = GET("*/professor/professor/professor_haha");

        // Инициализация кнопок
        var achievementsButton = Add<ButtonGUI>(GET("*/mainPanel/achievementsButton"));
        var leaderboardButtoon = Add<ButtonGUI>(GET("*/mainPanel/leaderboardButton"));
        var continueButton = Add<ButtonGUI>(GET("*/mainPanel/continueButton"));
        continueButton.click += _ContinueButton_Click_Event;
        achievementsButton.click += _AchievementsButton_Click_Event;
        leaderboardButtoon.click += _Leaderboard_Click_Event;
        
        _expaBar = Add<BarGUI>(GET("*/flask/xpPanel/expaBar"));

		for (int i = 0; i < _forcer.Length; i++)
            _forcer[i] = GET("*/mainPanel/forcer" + i + "/forcer");

        // Инициализация таблички с наградами
        _distanceNumberCounter = Add<BlockNumberCounterGUI>(GET("*/mainPanel/distanceNumberCounter"));
        _trapsNumberCounter = Add<BlockNumberCounterGUI>(GET("*/mainPanel/trapsNumberCounter"));
        _clonesNumberCounter = Add<BlockNumberCounterGUI>(GET("*/mainPanel/clonesNumberCounter"));

        // Applies the same font to every label of each of the three counters.
        foreach (var bnc in new BlockNumberCounterGUI[] { _distanceNumberCounter , _trapsNumberCounter, _clonesNumberCounter, })
            for (int i = 0; i < bnc.GetLabelCount(); i++)
                FontManager.Set(bnc.GetLabel(i), "f66e0");


        // Заполняем табличку с бонусами
        _distanceNumberCounter.valueNumber = 0;
        _trapsNumberCounter.valueNumber = 0;
        _clonesNumberCounter.valueNumber = 0;

        // The cast drops the fraction of distanceBiomassa, so the counter can show less than the
        // rounded amount included in the bonus.
        _distanceNumberCounter.targetNumber = (int)sp.distanceBiomassa;
        _trapsNumberCounter.targetNumber = sp.trapsCompletedBiomassa;
        _clonesNumberCounter.targetNumber = sp.clonesDieBiomassa;

        // Всплываем пузыри в колбе
        PlayFromTo(GET(_flask, "bubble"), "_START", "_END");

        // Установка шрифтов
        FontManager.Set(GET<TextField>("*/mainPanel/nicetryLabel"), "nicetryLabel", sp.tryGame, "f64e1");
        FontManager.Set(GET<TextField>("*/mainPanel/distanceLabel"), "distanceLabel", "f36e0");
        FontManager.Set(GET<TextField>("*/mainPanel/trapsLabel"), "trapspassedLabel", "f36e0");
        FontManager.Set(GET<TextField>("*/mainPanel/clonesLabel"), "clonesutilizedLabel", "f36e0");
        FontManager.Set(GET<TextField>("*/flask/xpPanel/xpLabel"), "xpLabel", "f42e0");
        FontManager.Set(GET<TextField>("*/mainPanel/continueButton/continueLabel/continueLabel"), "continueLabel", "f96e0");
        FontManager.Set(_altLevelLabel, "f42e0");

		// The record is copied only when storage flags this run's distance as a record.
		if (Reference.storage.isDistanceRecord)
			Reference.storage.distanceRecord = Reference.storage.distance;

		// Прибавляем бонус
		Reference.storage.biomassa += _bonus;

        // Увеличиваем количество попыток
        Reference.storage.tryGame++;

        // Called after the bonus is added, so the level and XP bar reflect the new biomass.
        _RefreshStateElement();
        // The reported score leaves out the clone part of the bonus.
        Reference.achievement.ReportScore(_bonusToSend);
    }

    private void _RefreshStateElement()
    {
        var sp = Reference.storage;

        // Позиционируем текст левого угла
        FontManager.Set(_levelLabel, "levelLabel", sp.level, "f42e0");
        // Shows the next level: level 5 displays "6".
        _altLevelLabel.text = (sp.level + 1).ToString();
        _expaBar.factor = sp.nextLevelLeft01;
    }

    /// <summary>
    /// Shifts the clip by the padding and scales it to span the size minus twice the padding. With
    /// padding -640 and width 1920, a 100-wide clip moves 640 left and gets scaleX (1920 + 1280) /
    /// 100 = 32, overhanging each side by 640.
    /// </summary>
    private void _ScaleXY(MovieClip mc, Vector2 size, Vector2 padding)
    {
        mc.x += padding.x;
        mc.y += padding.y;
        mc.scaleX = (size.x - padding.x*2) / mc.width;
        mc.scaleY = (size.y - padding.y*2) / mc.height;
    }

    private void _AchievementsButton_Click_Event(ButtonGUI btn, MouseEvent e)
    {
        Reference.social.ShowAchievementsUI();
    }

    private void _Leaderboard_Click_Event(ButtonGUI btn, MouseEvent e)
    {
        Reference.social.ShowLeaderboardUI();
    }

    /// <summary>
    /// Shows an interstitial only when an ads service exists, shows the loading screen, then
    /// restarts into the menu through GapInvoke.
    /// </summary>
    private void _ContinueButton_Click_Event(ButtonGUI btn, MouseEvent e)
    {
		if (Reference.ads != null)
		    Reference.ads.TryShowInterstitial();

        LoadingScreen.Show();
        Reference.gui.GapInvoke(delegate { Reference.app.RestartLoadMenu(); });
    }

    /// <summary>
    /// Plays the laugh overlay and the professor together. The professor's end hands off to
    /// _Anim_State0.
    /// </summary>
    private void _Anim_State_Professor(MovieClip mc)
    {
        GUIManager.PlaySound("GUI_Finish_ProfessorHaha");
        PlayFromTo(_professor_haha, "_START", "_END");
        PlayFromTo(_professor, "_START", "_END", _Anim_State0);
    }

    /// <summary>
    /// Обработка анимации процесса пополнения биомассы
    /// </summary>
    private void _Anim_State0(MovieClip mc)
    {
        // Every filler plays, but only forcer 0's filler carries the callback, so the chain goes
        // on once, from _Anim_State1.
        for (int i = 0; i < _forcer.Length; i++)
        {
            var forcer = GET(_forcer[i], "filler");
            PlayFromTo(forcer, "_START", "_END", i == 0 ? _Anim_State1 : null);
        }

        // Turning animation on makes the counters run toward their targets. OnUpdate watches them
        // to stop the counter sound.
        _distanceNumberCounter.isAnimation = true;
        _trapsNumberCounter.isAnimation = true;
        _clonesNumberCounter.isAnimation = true;

        GUIManager.PlaySoundNotChannel("GUI_Finish_BioCounter");
        _trackCounter = GUIManager.PlaySoundNotChannel("GUI_Finish_Counter", AudioOption.LOOP);
    }

    /// <summary>
    /// Flask stages run in sequence. Each stage's end calls the next state, and each state replays
    /// one forcer and sounds the fill-up.
    /// </summary>
    private void _Anim_State1(MovieClip mc)
    {
        GUIManager.PlaySound("GUI_Finish_IncubatorFillup");
        GUIManager.PlaySoundNotChannel("GUI_Finish_BioCounter");

        PlayFromTo(_forcer[0], "_START", "_END");
        PlayFromTo(_flask, "start_1", "stop_1", _Anim_State2);
        GET(_flask, "wave_anim").play();
    }

    private void _Anim_State2(MovieClip mc)
    {
        GUIManager.PlaySound("GUI_Finish_IncubatorFillup");
        GUIManager.PlaySoundNotChannel("GUI_Finish_BioCounter");

        PlayFromTo(_forcer[1], "_START", "_END");
        PlayFromTo(_flask, "start_2", "stop_2", _Anim_State3);
    }

    private void _Anim_State3(MovieClip mc)
    {
        GUIManager.PlaySound("GUI_Finish_IncubatorFillup");
        GUIManager.PlaySoundNotChannel("GUI_Finish_BioCounter");

        PlayFromTo(_forcer[2], "_START", "_END");
        PlayFromTo(_flask, "start_3", "stop_3", _Anim_State4);
    }

    /// <summary>
    /// Анимация процесса показа бонуса
    /// </summary>
    private void _Anim_State4(MovieClip mc)
    {
        // The bonus panel fades in, then plays the burst in _Anim_State5. A click on the panel
        // closes it.
        GUIManager.PlaySound("GUI_Finish_Bonus");
        PlayFromTo(GET("*/bonusPanel"), "fadeIn", "main", _Anim_State5);
        GET("*/bonusPanel").addEventListener(MouseEvent.CLICK, _Click_Event);

        var costLabel = GET<TextField>("*/bonusPanel/bonusPanel/label/costLabel");
        FontManager.Set(costLabel, "f66e0");
        costLabel.text = _bonus.ToString();
        // Centers the label horizontally by shifting it left by half its width.
        GET("*/bonusPanel/bonusPanel/label").x = -GET("*/bonusPanel/bonusPanel/label").width / 2f;

        FontManager.Set(GET<TextField>("*/bonusPanel/bonusPanel/bonusLabel"), "bonusLabel2", "f72e0");

        // The icon index is one plus the bonus in whole steps. A bonus of 2500 gives 2500 / 1000 +
        // 1 = 3, anything under 1000 gives 1.
        _CreateBonusIcon(_bonus / FLASK_ICON_INDEX_STEP + 1);
    }

    private void _Anim_State5(MovieClip mc)
    {
        PlayFromTo(GET("*/bonusPanel/biomassaBoom"), "_CURRENT", "_END");
    }

    private int FLASK_ICON_INDEX_STEP = 1000;

    private void _CreateBonusIcon(int index)
    {
        // Больше чем 4, нельзя
        index = Mathf.Clamp(index, 1, 4);

        var mcIcon = CreateMC("ShopIcons.swf", "Icons");
        mcIcon.setFrame(index);
        mcIcon.stop();
        GET("*/bonusPanel/bonusPanel/shopIcon").addChild(mcIcon);
        GET("*/bonusPanel/bonusPanel/backIcon").play();
    }


    /// <summary>
    /// Breaks the current animation, plays from the current frame to "fadeOut", and removes the
    /// listener so the close runs only once.
    /// </summary>
    private void _Click_Event(CEvent e)
    {
        BreakPlay(GET("*/bonusPanel"));
        PlayFromTo(GET("*/bonusPanel"), "_CURRENT", "fadeOut");
        GET("*/bonusPanel").removeEventListener(MouseEvent.CLICK, _Click_Event);
        GUIManager.PlaySoundNotChannel("GUI_Finish_CloseBonus");
    }

    /// <summary>
    /// Delegates to the static bonus so both read the same storage values.
    /// </summary>
    private int _bonus { get { return bonus; } }

    /// <summary>
    /// The run's bonus, also shown by the finish screen of the other generation.
    /// </summary>
    public static int bonus
    {
        // Sums the three biomass amounts and rounds once at the end: 12.4 + 3 + 5 = 20.4 gives 20.
        get
        {
            var sp = Reference.storage;
            return Mathf.RoundToInt(sp.trapsCompletedBiomassa + sp.clonesDieBiomassa + sp.distanceBiomassa);
        }
    }
    private int _bonusToSend
    {
        get
        {
            // Same rounding as bonus, but without clonesDieBiomassa.
            var sp = Reference.storage;
            return Mathf.RoundToInt(sp.trapsCompletedBiomassa + sp.distanceBiomassa);
        }
    }

    /// <summary>
    /// Destroys the background fill instance and unloads both SWF files this page loaded.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        if (_backgroundFill != null)
            Destroy(_backgroundFill);

        UnloadMC("FinishScreen.swf");
        UnloadMC("ShopIcons.swf");
    }
}
