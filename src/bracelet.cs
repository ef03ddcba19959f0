/*
 * Runs an AR card screen. A title image shows and fades, then Vuforia focus is set up. Cards
 * reported through found and lost each get or lose an animated character under their image target.
 * Their bits are kept in a mask: play_anim runs animations and voice lines on random timers and
 * after taps. Half a second after any change, Update reads the mask and grants a heart, coins or
 * the weapon prize, saving player data. With no card in view, a scan hint and autofocus prompt
 * fade in. button_click handles the focus and back buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class bracelet : MonoBehaviour
{
    public Transform[] prefabs;

    public Camera camera;
    public Image instructions;

    public Image autofoc;
    public Transform back_button;

    public Text aftext;

    /// <summary>
    /// Countdown that, when it ends, picks a new target_idle and restarts at 4 to 8 seconds;
    /// play_anim resets it to 2 to 6 seconds.
    /// </summary>
    private float factor_time = 0.5f;

    public RawImage front;
    public Text text;

    public AudioClip sound_select;

    public GameObject target;

    public Transform ptc_cloud;

    public Text[] dbg_text;

    public Transform[] image_targets;
    /// <summary>
    /// One spawned character per card index; Start makes 8 slots and found and lost index it
    /// directly, so card ids run 0 to 7.
    /// </summary>
    private Transform[] targets;

    public AudioClip[] voices;
    
    /// <summary>
    /// True while no card is in view; the hint fades in and the card animation timers stop.
    /// </summary>
    private bool fade_in = false;
    /// <summary>
    /// Seconds with no card in view, after the title, before the autofocus prompt objects are
    /// switched on.
    /// </summary>
    private float time_auto = 10.0f;
    /// <summary>
    /// The title image stays opaque for time_wait_front, then time_front runs down from 5, and
    /// front's alpha equals time_front during its last second. A tap while time_front is above 1
    /// jumps straight to that last second.
    /// </summary>
    private float time_front = 5.0f;
    private float time_wait_front = 2.0f;

    private float change_time = 15.0f;

    private float factor_idle = 0.0f;
    private float target_idle = 0.0f;

    public Transform prizes;

    public Transform prize_heart;
    public Transform prize_coins;
    public Transform prize_weapon;

    /// <summary>
    /// Delay after an animation starts before a tap can queue the next one; it only runs down on
    /// frames without a click.
    /// </summary>
    private float wait_change = 1.0f;

    private float dmp_fct = 0.0f;

    private float alpha = 0.0f;
    private float aspd;

    private game_data _gamedata;

    static string[] anims = new string[] { "AR_saluto", "AR_amici", "AR_squadra", "AR_portami", "AR_amico", "AR_magia", };

    private input input_class;

    private bool exit = false;
    private GameObject arcamera;

    /// <summary>
    /// Set to 0.25 s by a tap; when it runs out, play_anim starts. It only counts while cards are
    /// in view and wait_change is over.
    /// </summary>
    private float book_play = 0.0f;

    public void Start()
    {
        _gamedata = game_data.Instance();

        input_class = gameObject.GetComponent<input>();

        aftext.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        aftext.gameObject.SetActive(false);

        autofoc.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        autofoc.gameObject.SetActive(false);

        _gamedata.ar_alpha = 1.0f;

        targets = new Transform[8];

        back_button.gameObject.SetActive(false);
    }

    /// <summary>
    /// Bit n is set while card n is in view; found sets it and lost clears it.
    /// </summary>
    private int cards_active_mask = 0;
    /// <summary>
    /// Half-second delay after any found or lost before Update checks the mask for prizes, so a
    /// pair seen in quick succession is judged together.
    /// </summary>
    private float cards_check_time = 0.0f;
    private int cards_prize_mask = 0;

    public void found(int id)
    {
        fade_in = false;

        voice_off_timer = 0.0f;

        cards_check_time = 0.5f;

        // A card is logged as activated the first time only, while its own bit is absent from the
        // saved cards_given_mask.
        if ((_gamedata.plr_data.cards_given_mask & (1 << id)) == 0)
        {
            _gamedata._game.log_event("activated card", id.ToString(), 0);
        }

        // Masking the id with 0x1F keeps the shift within 0 to 31.
        cards_active_mask |= (1 << (id & 0x1F));

        _gamedata._game.log_event("using card", id.ToString(), 0);

        // The weapon prize is hidden until the next prize check decides again.
        prize_weapon.gameObject.SetActive(false);

        // A card that is found again gets its character rebuilt from scratch.
        if (targets[id] != null)
        {
            Destroy(targets[id].gameObject);
            targets[id] = null;
        }

        // Looks for a character on any other card.
        Transform old = null;

        if (targets != null)
        { 
            for (int t = 0; t < targets.Length; t++)
            {
                if (t == id)
                    continue;

                if (targets[t] != null)
                {
                    old = targets[t];
                    break;
                }
            }
        }

        // If another card has a character, the new one uses the other prefab: actor id 0 gives
        // prefab 1, id 1 gives prefab 0. Two cards therefore show different characters. With no
        // other card, prefab 0 is used. This needs the actor id to be 0 or 1.
        targets[id] = Instantiate(prefabs[(old != null ? 1 - old.gameObject.GetComponent<actor>().id : 0)], new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 0)) as Transform;

        _gamedata.wear_weapon = true;

        // The ar_jack on each character shares the whole targets array, so it can see the other
        // cards' characters.
        targets[id].transform.gameObject.AddComponent<ar_jack>();
        targets[id].transform.gameObject.GetComponent<ar_jack>().targets = targets;

        // Scaled by 100, placed at the origin of the card's image target and turned half around
        // about Y.
        targets[id].transform.localScale = new Vector3(100f,100f,100f);

        targets[id].transform.SetParent(image_targets[id].transform);

        targets[id].transform.localPosition = new Vector3(0,0,0);
        targets[id].transform.localRotation = Quaternion.Euler(0, 180f, 0f);

        // Marks the card as new, so play_anim gives it TalkCard the first time and clears the
        // mark.
        just_created |= (1 << (id & 0x1F));

        play_anim();
    }

    private int current_anim = 0;
    private int current_voice = 0;

    [HideInInspector]
    public float voice_off_timer = 0;

    /// <summary>
    /// Restarts the animation cycle for every card in view. It stops the current sound, steps the
    /// voice index, and plays TalkCard on new characters and a random sword animation on the rest.
    /// It speaks at most one voice line, then schedules the next cycle 10 to 20 seconds away.
    /// </summary>
    private void play_anim()
    {
        wait_change = 0.125f;


        gameObject.GetComponent<AudioSource>().Stop();

        current_anim += 1;
        current_anim %= 2;

        // The voice index moves on by 1 or 2 and wraps at 10, so voices needs at least 10 clips;
        // for example 9 + 2 = 11 becomes 1.
        current_voice += 1 + Mathf.FloorToInt(UnityEngine.Random.value * 2.0f);
        current_voice %= 10;

        if (targets != null)
        {
            for (int t = 0; t < targets.Length; t++)
            {
                if (targets[t] == null)
                    continue;

                // Rerolled to 0 or 1 for each character, so the increment above does not decide
                // the choice; each character picks CardSword1 or CardSword2 on its own.
                current_anim = Mathf.FloorToInt(UnityEngine.Random.value * 2.0f);

                if ((cards_active_mask & (1 << (t & 0x1F))) == 0)
                    continue;

                // "TalkCard"

                if ((just_created & (1 << (t & 0x1F))) != 0)
                {
                    targets[t].gameObject.GetComponent<Animator>().Play("TalkCard");
                    just_created &= ~(1 << (t & 0x1F));
                }
                else
                {
                    if (current_anim == 1)
                        targets[t].gameObject.GetComponent<Animator>().Play("CardSword1");
                    else
                        targets[t].gameObject.GetComponent<Animator>().Play("CardSword2");
                }

                // The first active character to get here speaks and blocks voices for 5 seconds,
                // so the others stay silent in this call. found and lost zero the timer so a
                // change can speak at once.
                if (voice_off_timer <= 0.0f)
                {
                    gameObject.GetComponent<AudioSource>().PlayOneShot(voices[current_voice]);
                    voice_off_timer = 5.0f;
                }
            }
        }

        change_time = 10.0f + UnityEngine.Random.value * 10.0f;


        factor_time = 2.0f + UnityEngine.Random.value * 4.0f;
    }

    /// <summary>
    /// Removes the card's character, clears its bit and schedules a prize check. If no card
    /// remains, it starts the scan-hint fade.
    /// </summary>
    public void lost(int id)
    {
        voice_off_timer = 0.0f;

        if (targets != null && targets[id] != null)
        {
            Destroy(targets[id].gameObject);
            targets[id] = null;
        }

        cards_active_mask &= ~(1 << (id & 0x1F));

        cards_check_time = 0.5f;

        if (cards_active_mask == 0)
        {

            // Continuous autofocus is requested only on the change from some cards to none, not on
            // every repeated lost.
            if (fade_in == false)
            { 
                Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
            }

            fade_in = true;

            // Once the title and the autofocus wait are both over, the prompt shows at full alpha
            // at once instead of fading in.
            if (time_front <= 0.0f && time_auto <= 0.0f)
            {
                aftext.gameObject.SetActive(true);
                aftext.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

                autofoc.gameObject.SetActive(true);
                autofoc.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

                _gamedata.ar_alpha = 1.0f;
            }
        }
    }

    private int just_created = 0;

    void Update()
    {
        if (voice_off_timer > 0.0f)
            voice_off_timer -= Time.deltaTime;

        // Fog and ambient light are forced every frame for the AR view.
        RenderSettings.fog = false;
        RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f, 1.0f);

        if (time_front <= 0.0f)
        {
            if (fade_in == false && wait_change <= 0.0f && book_play > 0.0f)
            {
                book_play -= Time.deltaTime;

                if (book_play <= 0.0f)
                {
                    play_anim();
                }
            }
        }

        // A click on input index 0 or the S key.
        if (input_class.get_click(0) || Input.GetKeyDown(KeyCode.S))
        {
            if (time_front > 1.0f)
            {
                time_front = 1.0f;
                transform.GetChild(0).GetComponent<AudioSource>().PlayOneShot(sound_select);
            }

            if (time_front <= 0.0f && fade_in == false)
            {
                if (wait_change <= 0.0f)
                {
                    if (book_play <= 0.0f)
                    {
                        transform.GetChild(0).GetComponent<AudioSource>().PlayOneShot(sound_select);
                        book_play = 0.25f;
                    }
                }
            }
        }
        else
        {
            // wait_change only runs down on frames with no click.
            if (wait_change > 0.0f)
            {
                wait_change -= Time.deltaTime;
            }
        }

        // fade_white runs down to zero while exit is false; the hint and prize logic below waits
        // until it is zero.
        if (!exit && _gamedata.fade_white > 0.0f)
        {
            _gamedata.fade_white -= Time.deltaTime;
            if (_gamedata.fade_white <= 0.0f)
            {
                _gamedata.fade_white = 0.0f;
            }
        }

        if (time_front <= 0.0f)
        {
            if (_gamedata.fade_white <= 0.0f)
            {
                if (fade_in)
                {
                    // alpha eases toward 1 with no card in view and toward 0 otherwise. It drives
                    // the prompt, text and hint, instructions at a quarter, and ar_alpha.
                    alpha = Mathf.SmoothDamp(alpha, 1.0f, ref aspd, 0.25f, 500.0f);

                    if (time_auto > 0.0f)
                    {
                        time_auto -= Time.deltaTime;
                        if (time_auto <= 0.0f)
                        {
                            aftext.gameObject.SetActive(true);
                            autofoc.gameObject.SetActive(true);
                        }
                    }
                }
                else
                {
                    if (cards_check_time > 0.0f)
                    {
                        cards_check_time -= Time.deltaTime;

                        if (cards_check_time <= 0.0f)
                        {
                            // Exactly one of cards 0 to 3 in view gives a heart. For example card
                            // 2 alone gives 0x04. lives_max rises only if none of the shown bits
                            // was given before, and the bits are then saved.
                            if (cards_active_mask == 0x01 || cards_active_mask == 0x02 || cards_active_mask == 0x04 || cards_active_mask == 0x08)
                            {
                                Transform p = Instantiate(prize_heart, new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 1f)) as Transform;
                                p.SetParent(prizes.transform);
                                p.transform.position = new Vector3(0,0,0);
                                // Copies the template's anchored position onto the new heart so it
                                // lands where the template sits.
                                RectTransform hpt = prize_heart.gameObject.GetComponent<RectTransform>();
                                RectTransform hp = p.gameObject.GetComponent<RectTransform>();
                                hp.anchoredPosition3D = hpt.anchoredPosition3D;
                                p.gameObject.GetComponent<prize_hud>().set_given((_gamedata.plr_data.cards_given_mask & cards_active_mask) != 0);

                                if ((_gamedata.plr_data.cards_given_mask & cards_active_mask) == 0)
                                    _gamedata.plr_data.lives_max += 1;

                                _gamedata.plr_data.cards_given_mask |= cards_active_mask;
                                _gamedata.plr_data.save(_gamedata.get_save_wrapper());
                            }
                            else if (cards_active_mask == 0x11 || cards_active_mask == 0x22 || cards_active_mask == 0x44 || cards_active_mask == 0x88)
                            {
                                Transform p = Instantiate(prize_coins, new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 1f)) as Transform;
                                p.SetParent(prizes.transform);
                                p.transform.position = new Vector3(0, 0, 0);
                                RectTransform hpt = p.gameObject.GetComponent<RectTransform>();
                                hpt.anchoredPosition3D = new Vector3(0, 0, 0);
                                // A pair is marked by its partner's bit (4-7) alone, which no single card
                                // sets, so the heart of its first card and the pair's coins go apart.
                                p.gameObject.GetComponent<prize_hud>().set_given((_gamedata.plr_data.cards_given_mask & cards_active_mask & 0xF0) != 0);

                                if ((_gamedata.plr_data.cards_given_mask & cards_active_mask & 0xF0) == 0)
                                    _gamedata._game.collectible_collect((int)ItemType.Coins, 50); // super

                                _gamedata.plr_data.cards_given_mask |= cards_active_mask & 0xF0;
                                _gamedata.plr_data.save(_gamedata.get_save_wrapper());
                            }
                            else if (cards_active_mask != 0 && (cards_active_mask & (0x10 | 0x20 | 0x40 | 0x80)) == 0)
                            {
                                prize_weapon.gameObject.SetActive(true); // double fire
                            }
                        }
                    }

                    alpha = Mathf.SmoothDamp(alpha, 0.0f, ref aspd, 0.25f, 500.0f);
                }

                autofoc.color = new Color(1.0f, 1.0f, 1.0f, alpha);
                instructions.color = new Color(1.0f, 1.0f, 1.0f, alpha / 4.0f);

                text.color = new Color(1.0f, 1.0f, 1.0f, alpha);

                aftext.color = new Color(1.0f, 1.0f, 1.0f, alpha);

                _gamedata.ar_alpha = alpha;
            }
        }
        else
        {
            // Title phase: the hold time runs first, then time_front.
            if (time_wait_front > 0.0f)
            {
                time_wait_front -= Time.deltaTime;
            }
            else
            {
                time_front -= Time.deltaTime;

                if (time_front <= 0.0f)
                {
                    // When the title ends, the autofocus wait restarts at 10 seconds.
                    time_auto = 10.0f;
                }
            }

            if (time_front <= 1.0f)
            {
                front.color = new Color(1.0f, 1.0f, 1.0f, time_front);
            }
            else
            {
                front.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }

        if (factor_time > 0.0f)
        {
            factor_time -= Time.deltaTime;
            if (factor_time <= 0.0f)
            {
                factor_time = 4.0f + UnityEngine.Random.value * 4.0f;
                target_idle = UnityEngine.Random.value * 4f * 0.125f;
            }
        }

        // While fade_in is false, change_time expiry starts the next animation cycle, and
        // play_anim sets it anew.
        if (fade_in == false)
        {
            if (change_time > 0.0f)
            {
                change_time -= Time.deltaTime;
                if (change_time <= 0.0f)
                    play_anim();
            }
        }
    }
    
    public void LateUpdate()
    {
    }

    /// <summary>
    /// Ignored during the title and while a white fade is running; fn[0] picks the action.
    /// </summary>
    public void button_click(int[] fn)
    {
        if (time_front > 0.0f)
            return;

        if (_gamedata.fade_white > 0.0f)
            return;

        switch (fn[0])
        {
            // Requests one autofocus pass from the camera.
            case 1255: 
                GetComponent<AudioSource>().PlayOneShot(sound_select);
                Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
                break;

            // Leaves the scan screen for the front state and turns this object off.
            case 255:
                GetComponent<AudioSource>().PlayOneShot(sound_select);
                aftext.gameObject.SetActive(false);
                autofoc.gameObject.SetActive(false);
                _gamedata._game.change_state(state_machine.ID_FRONT);
                gameObject.SetActive(false);
                break;
        }
    }
}
