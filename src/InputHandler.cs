/*
 * Reads keyboard and controller input for the whole game from one persistent object. Start fills
 * m_buttons with ButtonInput entries, each tying a named input button to a game-state condition
 * and to delegates run on press, hold, release or long press. Each frame, Update first handles the
 * rudder, scroll-wheel zoom and F1 help during encounters and the tutorial. It then routes Return,
 * Space and Escape to the first open dialog or menu, and finally updates every ButtonInput. A long
 * press disables its button through iLongPress until release, and ShowHelp pauses the game around
 * a keyboard help box.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

//Used for registring buttons, and responding to input
public class InputHandler : MonoBehaviour {

    static InputHandler instance;
    /// <summary>
    /// Created only in Start, so it is null before Start has run; entries are updated in the order
    /// they were added.
    /// </summary>
    List<ButtonInput> m_buttons;

    /// <summary>
    /// Returns the first entry whose name matches, or null. "Center View" and "Pan View Left/Right"
    /// are each registered twice with different conditions, so for those names the entry added
    /// first, the encounter or chart-camera one, is returned.
    /// </summary>
    public static ButtonInput GetButton(string name) {
        foreach(ButtonInput button in Instance.m_buttons) {
            if(button.Name == name) {
                return button;
            }
        }
        return null;
    }

    //Used to queue up a single input-output event
    public class ButtonInput : MonoBehaviour {
        string m_name;
        /// <summary>
        /// Real time at which the current hold started; read and written only through Timer.
        /// </summary>
        float m_pressStartTime;
        /// <summary>
        /// Cleared by iLongPress after a long press and set again when the button is released.
        /// </summary>
        public bool m_enabled = true;
        /// <summary>
        /// A null condition leaves the button active in every game state.
        /// </summary>
        public Func<bool> m_condition {get; set;}
        public Action m_downAction {get; set;}
        public Action m_holdAction {get; set;}
        public Action m_upAction {get; set;}
        public Action m_longPressAction {get; set;}
        /// <summary>
        /// Seconds the button must be held before m_longPressAction fires.
        /// </summary>
        float m_longPressTime = 0.75f;
        public string m_sound = "click";

        public ButtonInput( string n_name ) {
            m_name = n_name;
        }
        //Run a delegate when we press the button
        public ButtonInput( string n_name, Func<bool> Condition, Action OnDown ) {
            m_name = n_name;
            m_condition = Condition;
            m_downAction = OnDown;
        }
        //Run when we press a button and when we release the button
        public ButtonInput( string n_name, Func<bool> Condition, Action onDown, Action onUp ) {
            m_name = n_name;
            m_condition = Condition;
            m_downAction = onDown;
            m_upAction = onUp;
        }
        //Run delegates on three events
        public ButtonInput( string n_name, Func<bool> Condition, Action OnPress, Action onUp, Action OnLongPress ) {
            m_name = n_name;
            m_downAction = OnPress;
            m_condition = Condition;
            m_upAction = onUp;
            m_longPressAction = OnLongPress;
        }
        public string Name {
            get { return m_name; }
            set { m_name = value; }
        }
        /// <summary>
        /// Uses unscaled real time, so it keeps counting when the time scale changes. Setting it
        /// moves the start time: Timer = 0 makes it read 0 now and 0.75 after 0.75 seconds, while
        /// Timer = 2 would make it read -2.
        /// </summary>
        public float Timer {
            get { return (Time.realtimeSinceStartup - m_pressStartTime); }
            set { m_pressStartTime = Time.realtimeSinceStartup + value; }
        }
        public void Update() {
            //Can't do anything until enabled
            if(!m_enabled) {
                return;
            }
            //Don't do anything if the gamestate is wrong
            if(m_condition != null && !m_condition()) {
                    return;
            }
            //If we have Long Press Actions, set timer while true
            if(m_longPressAction != null) {
                if(Input.GetButton(m_name)) {
                    if(Timer >= m_longPressTime) {
                        m_longPressAction();
                        // The early return skips the down, hold and up checks for this frame.
                        // Coroutines resume after Update, so on the release frame the button is
                        // still disabled when its Update runs, and its up action does not fire.
                        // This keeps a long press from also triggering the short-press action.
                        Instance.StartCoroutine(iLongPress(this));
                        return;
                    }
                }
                else {
                    Timer = 0f;
                }
            }
            // do action based on input
            if(m_downAction != null && Input.GetButtonDown(m_name)) {
                m_downAction(); 
                SoundManager.Instance.PlayClip("click");
            }
            if(m_holdAction != null && Input.GetButton(m_name)) {
                m_holdAction();
            }
            if(m_upAction != null && Input.GetButtonUp(m_name)) {
                m_upAction();
                SoundManager.Instance.PlayClip("click");
            }
        }
    }
    //Ensures we have only one InputHandler
    //Also registers inputs
    public static InputHandler Instance {
        get {
            // An existing object named InputHandler is looked up first, and a new one is created
            // only when none is found, so a handler placed in a scene is reused.
            if(instance == null) {
                GameObject go = GameObject.Find("InputHandler");
                if(go) {
                    instance = go.GetComponent<InputHandler>();
                }
                if(instance == null) {
                    instance = new GameObject("InputHandler").AddComponent<InputHandler>();
                }
            }
            return instance;
        }
    }
    /// <summary>
    /// Clears the cached static so that reading Instance after this searches or creates again.
    /// </summary>
    public void OnApplicationQuit() {
        instance = null;
    }

    /// <summary>
    /// DontDestroyOnLoad keeps the handler across scene loads. If another InputHandler already
    /// exists when this one wakes, this object is destroyed, so a handler brought in by a later
    /// scene load removes itself.
    /// </summary>
    public void Awake() {
        DontDestroyOnLoad (this );
        InputHandler[] handlers = FindObjectsOfType(typeof(InputHandler)) as InputHandler[];
        if(handlers.Length > 1) {
            DestroyObject(gameObject);
        }
    }
    //Registers all the button inputs, so they are readable
    public void Start() {
        // The conditions below are evaluated by each ButtonInput on every frame, so they follow
        // GameState and camera changes without any re-registering.
        m_buttons = new List<InputHandler.ButtonInput>();

        //CONDITIONS
        Func<bool> inMap = delegate {
            return (GameState.State == GameState.e_GameState.PatrolMap);
        };
        Func<bool> inEncounter = () => {
            return GameState.State == GameState.e_GameState.ConvoyEncounter || GameState.State == GameState.e_GameState.Tutorial;
        };
        // inExternal and inInternal split inEncounter by camera type, so the two Pan View
        // Left/Right entries never both act in the same frame: the chart camera offsets the view,
        // and any other camera sets a pan state.
        Func<bool> inExternal = () => {
            return inEncounter() && CameraSelect.m_currentCameraType == CameraSelect.CameraType.Chart;
        };
        Func<bool> inInternal = () => {
            return inEncounter() && CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart;
        };
        Func<bool> inMenu = () => {
            return Menu.IsOpen();
        };
        
        //PATROL ENCOUNTER FUNCTIONS
        //Throttle Up and Down
        m_buttons.Add(new ButtonInput("Throttle",inEncounter, null, delegate {
            if(Input.GetAxis("Throttle") > 0) {
                SubMovement.ThrottleOffset(1);
            }
            else if(Input.GetAxis("Throttle") < 0) {
                SubMovement.ThrottleOffset(-1);
            }
        },
        delegate {
            if(Input.GetAxis("Throttle") > 0) {
                SubMovement.SetThrottle(1);
            }
            else if(Input.GetAxis("Throttle") < 0) {
                SubMovement.SetThrottle(-1);
            }
        })); 

        //Fire Torpedo
        m_buttons.Add(new ButtonInput("Fire Torpedo", inEncounter, null, delegate {
            SubWeapons.FireTorpedo();
        }, delegate {
            SubWeapons.FireTorpedoSpread();
        }));
        //Fire Deck Gun
        m_buttons.Add(new ButtonInput("Fire Deck Gun", inEncounter, delegate {
            SubWeapons.Instance.FireDeckGun();
        }));
        //Fire Decoy
        m_buttons.Add(new ButtonInput("Launch Decoy", inEncounter, delegate {
            SubWeapons.Instance.FireDecoy();
        }));
        //CameraSelect
        m_buttons.Add(new ButtonInput("Switch View", inEncounter, delegate {
            CameraSelect.ToggleCamera();
        }));
        //SnapCamera
        m_buttons.Add(new ButtonInput("Center View", inEncounter, delegate {
            GUI2D.Instance.CenterViewButtonPressed();
        }));
        // Same button name as the entry above, but active only on the patrol map, where it centres
        // the camera on the submarine.
        m_buttons.Add(new ButtonInput("Center View", inMap, delegate {
            PatrolCameraMove.Instance.CenterOnSub();
        }));
        //Dive and Ascend
        m_buttons.Add(new ButtonInput("Depth", inEncounter, null, delegate {
            if(Input.GetAxis("Depth") > 0) {
                SubMovement.Ascend();
            }
            else if(Input.GetAxis("Depth") < 0) {
                SubMovement.Dive();
            }
        }, delegate {
            if(Input.GetAxis("Depth") < 0) {
                SubMovement.CrashDive();
            }
            else if(Input.GetAxis("Depth") > 0) {
                SubMovement.AscendToPeriscopeDepth();
            }
        }));

        //Camera Zoom
        m_buttons.Add(new ButtonInput("Zoom", inEncounter, delegate {
            if(Input.GetAxis("Zoom") > 0) {
                CameraSelect.Zoom(1);
            }
            else if(Input.GetAxis("Zoom") < 0) {
                CameraSelect.Zoom(-1);
            }
        }));
        //Camera Pan
        m_buttons.Add(new ButtonInput("Pan View Left/Right", inExternal, null) {
            m_holdAction = delegate {
                if(Input.GetAxis("Pan View Left/Right") > 0) {
                    CameraMove.OffsetX(1);
                }
                else if(Input.GetAxis("Pan View Left/Right") < 0) {
                    CameraMove.OffsetX(-1);
                }
            }
        });
        m_buttons.Add(new ButtonInput("Pan View Up/Down", inExternal, null) {
            m_holdAction = delegate {
                if(Input.GetAxis("Pan View Up/Down") > 0) {
                    CameraMove.OffsetZ(1);
                }
                else if(Input.GetAxis("Pan View Up/Down") < 0) {
                    CameraMove.OffsetZ(-1);
                }
            }
        });
        m_buttons.Add(new ButtonInput("Pan View Left/Right", inInternal, null) {
            m_holdAction = delegate {
                if(Input.GetAxis("Pan View Left/Right") > 0) {
                CameraPan.PanState = CameraPan.e_Panning.Right;
                }
                else if(Input.GetAxis("Pan View Left/Right") < 0) {
                    CameraPan.PanState = CameraPan.e_Panning.Left;
                }
            },
            m_upAction = delegate {
                CameraPan.PanState = CameraPan.e_Panning.None;
            }
        });
        m_buttons.Add(new ButtonInput("Periscope Up/Down", inEncounter, delegate {
            GUI2D.Instance.ScopeToggleButtonPressed();
        }));
        m_buttons.Add(new ButtonInput("Time Scale", inEncounter, delegate {
            if(Input.GetAxis("Time Scale") > 0) {
                GUI2D.Instance.TimeScaleButtonPressed();
            }
            else if(Input.GetAxis("Time Scale") < 0) {
                GUI2D.Instance.TimeScaleDownButtonPressed();
            }
        }));
        //Menu and Patrol Map Functions
        //Menu Up and Down
        ButtonInput menuUpDownButton = new ButtonInput("Menu Up/Down",inMenu,null);
        // GetAxisRaw has no smoothing, so the sign on the press frame already reflects the key; as
        // a down action, it moves the selection one step per press.
        menuUpDownButton.m_downAction = () => {
            float axis = Input.GetAxisRaw("Menu Up/Down");
            if(axis > 0) {
                Menu.SelectMoveUp();
            }
            else if(axis < 0) {
                Menu.SelectMoveDown();
            }
        };
        m_buttons.Add(menuUpDownButton);
        //Menu Select
        m_buttons.Add(new ButtonInput("Select", inMenu, null, delegate {
            Menu.Select();
        }));
    }

    public void Update() {
        //Read input in an encounter or the Tutorial
        if(GameState.State == GameState.e_GameState.ConvoyEncounter || GameState.State == GameState.e_GameState.Tutorial) {
            //Rudder Left-Right
            float rudder = Input.GetAxis("Rudder");
            // A dead zone: values between -0.2 and 0.2 become 0, e.g. 0.15 sends 0 and 0.5 sends
            // 0.5. A raw 0 sends nothing, so touch control is switched off only while the axis
            // reads nonzero.
            if(rudder != 0f) {
                if( rudder > 0f && rudder < 0.2f )
                {
                        rudder = 0f;
                }
                if( rudder < 0f && rudder > -0.2f )
                {
                        rudder = 0f;
                }
                SubMovement.m_touchControl = false;
                GUI2D.Instance.SetRudder(rudder);
            }

            //Zoom function
            float scroll = Input.GetAxis("Mouse ScrollWheel");
            // On the chart camera, the scroll amount scales a continuous zoom (e.g. 0.1 times
            // m_scrollWheelZoomRate); other cameras use only its sign, as one zoom step.
            if(scroll != 0f) {
                if(CameraSelect.m_currentCameraType == CameraSelect.CameraType.Chart) {
                    CameraMove.Instance.ZoomY(scroll * CameraMove.Instance.m_scrollWheelZoomRate);
                }
                else if(scroll > 0) {
                    CameraSelect.Zoom(1);
                }
                else if(scroll < 0) {
                    CameraSelect.Zoom(-1);
                }
            }
            if(Input.GetKeyUp(KeyCode.F1)) {
                ShowHelp();
            }
        }

        //CLOSING INFO BOXES
        //Exit on OK
        if(Input.GetKeyUp(KeyCode.Return)) {
            if(GUIInfoBox.IsOpen) {
                GUIInfoBox.Instance.OKButtonPressed();
            }
            else if(GUIYesNoBox.IsOpen) {
                GUIYesNoBox.Instance.YesClicked();
            }
            else if(GUIDamageMap.IsOpen()) {
                GUIDamageMap.Instance.Close();
            }
            else if(GUITextInput.IsOpen) {
                GUITextInput.Instance.OKButtonPressed();
            }
            else if(ScoreCard.IsOpen) {
                ScoreCard.Instance.CloseScoreSheet();
            }
            else if(Highscores.IsOpen) {
                Highscores.Hide();
            }
        }
        //Exit on Spacebar
        if(Input.GetKeyUp(KeyCode.Space)) {
            if(GUIInfoBox.IsOpen) {
                GUIInfoBox.Instance.OKButtonPressed();
            }
            else if(GUIYesNoBox.IsOpen) {
                GUIYesNoBox.Instance.YesClicked();
            }
            else if(GUIDamageMap.IsOpen()) {
                GUIDamageMap.Instance.Close();
            }
            else if(ScoreCard.IsOpen) {
                ScoreCard.Instance.CloseScoreSheet();
            }
            else if(Highscores.IsOpen) {
                Highscores.Hide();
            }
        }
        //Exit on Escape
        if(Input.GetKeyUp(KeyCode.Escape)) {
            if(GUIInfoBox.IsOpen) {
               GUIInfoBox.Instance.OKButtonPressed();
            }
            else if(GUIYesNoBox.IsOpen) {
                GUIYesNoBox.Instance.NoClicked();
            }
            else if(GUIDamageMap.IsOpen()) {
                GUIDamageMap.Instance.Close();
            }
            else if(GUITextInput.IsOpen) {
                GUITextInput.Instance.CancelButtonPressed();
            }
            //score card is open
            else if(ScoreCard.IsOpen) {
                ScoreCard.Instance.CloseScoreSheet();
            }
            else if(Highscores.IsOpen) {
                Highscores.Hide();
            }
            //Challenge menu is open
            else if(ChallengeMenu.IsOpen) {
                if(ChallengeMenu.DifficultySelectOpen) {
                    ChallengeMenu.Instance.CancelPlay();
                }
                else {
                    ChallengeMenu.Instance.Exit();
                }
            }
            //Patrol map is open
            else if(GameState.State == GameState.e_GameState.PatrolMap) {
                if(MenuPatrol.Instance.m_showMenu) {
                    MenuPatrol.Instance.Back();
                }
                else {
                    GUIPatrol.Instance.MenuButtonPressed();
                }
            }
            else if(GameState.State == GameState.e_GameState.Tutorial) {
                if(MenuTutorial.Instance.m_showMenu) {
                    MenuTutorial.Instance.ResumeClicked();
                }
                else {
                    MenuTutorial.Instance.MenuButtonPressed();
                }
            }
            else if(GameState.State == GameState.e_GameState.ConvoyEncounter) {
                // Back is also used in the quit-confirm and quit modes, so Escape leaves those
                // even when m_showMenu is false.
                if(GUIMenu.Instance.m_showMenu || GUIMenu.Instance.m_mode == GUIMenu.Mode.QuitConfirm || GUIMenu.Instance.m_mode == GUIMenu.Mode.Quit) {
                    GUIMenu.Instance.Back();
                }
                else {
                    GUI2D.Instance.MenuButtonPressed();
                }
            }
            else if(GameState.State == GameState.e_GameState.Wrapper) {
                MenuWrapper.Instance.Back();
            }
        }

        foreach(ButtonInput bi in m_buttons) {
            // ButtonInput is a MonoBehaviour created with new, which the engine's null check counts
            // as destroyed, so the plain reference is tested.
            if((object)bi != null) {
                bi.Update();
            }
        }
    }

    //Rotates the convoy. No longer used, but left in the code because it might be useful for bosses
    void RotateConvoy( float offset ) {
        Transform convoy = GameObject.Find("Convoy").transform;
        convoy.transform.Rotate(0f, offset, 0f);
    }

    //Used for testing purposes to move the submarine around the world
    void Slew( Vector3 dir ) {
        // Outside the chart view, the direction is rotated by the camera's yaw, so movement
        // follows where the view faces; m_slewSpeed is in units per second.
        if(CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart) {
            float dy = CameraSelect.m_currentCamera.transform.eulerAngles.y;
            dir = Quaternion.Euler( 0, dy, 0 ) * dir;
        }

        SubMovement.Instance.transform.localPosition += dir * m_slewSpeed * Time.deltaTime;
    }
    float m_slewSpeed = 1f;

    //Longpress ButtonInputs won't allow for input until after user has lifted finger
    public static IEnumerator iLongPress(ButtonInput bi) {
        // Resets the timer so the next hold is timed from scratch. StartCoroutine runs this
        // synchronously up to the first yield, so the button is already disabled before
        // ButtonInput.Update returns.
        bi.Timer = 0;
        bi.m_enabled = false;
        while(!bi.m_enabled) {
            // Only a release re-enables the button. It is checked in the coroutine phase, after
            // that frame's Update has already skipped the disabled button.
            if(Input.GetButtonUp(bi.Name)) {
                bi.m_enabled = true;
            }
            yield return 0;
        }

        yield return 0;
    }

    public void ShowHelp() {
        StartCoroutine(iShowHelp());
    }

    IEnumerator iShowHelp() {
        // Waits a single frame if a CameraFade exists; it does not wait for the fade to end.
        if(FindObjectOfType<CameraFade>()!= null) {
            yield return 0;
        }
        // Both flags are captured before the menu is closed below, so the restore step after the
        // box uses the state from before.
        bool inWrapper = GameState.State == GameState.e_GameState.Wrapper;
        bool inMenu = Menu.IsOpen();
        if(inMenu) {
            if(GameState.State == GameState.e_GameState.Tutorial) {
                MenuTutorial.Instance.ResumeClicked();
                GameSettings.Instance.Pause();
            }
            else {
                Menu.Instance.CloseMenu(false);
            }
        }
        else {
            GameSettings.Instance.Pause();
        }
        // Tutorial.m_paused stays set while the box is shown and is cleared at the end.
        if(GameState.State == GameState.e_GameState.Tutorial) {
            Tutorial.m_paused = true;
        }

        string msg = "Default Keyboard controls\n";
        msg += Colors.ColorToHex(Color.cyan) + "Navigation:\n";
        msg += GameStats.GetStatsRow("Throttle up/down", "w/s", false );
        msg += GameStats.GetStatsRow("Rudder left/right", "a/d", true );
        msg += GameStats.GetStatsRow("Dive/Ascend", "q/e", false );
        msg += GameStats.GetStatsRow("Crash Dive", "hold q" , true );
        msg += Colors.ColorToHex(Color.cyan) + "\nWeapons:\n";
        msg += GameStats.GetStatsRow("Fire torpedo", "f", false );
        msg += GameStats.GetStatsRow("Fire Deck Gun", "g", false );
        msg += GameStats.GetStatsRow("Launch Decoy", "h" , true );
        msg += GameStats.GetStatsRow("Fire torpedo Spread", "Hold F" , true );
        msg += Colors.ColorToHex(Color.cyan) + "\nView:\n";
        msg += GameStats.GetStatsRow("Pan View Left/Right", "Left/Right Arrows" , true );
        msg += GameStats.GetStatsRow("Pan View Up/Down", "up/Down Arrows" , true );
        msg += GameStats.GetStatsRow("Zoom View In/Out", "./,", false );
        msg += GameStats.GetStatsRow("Center View", "/" , true );
        msg += GameStats.GetStatsRow("Switch View", "v", false );
        msg += GameStats.GetStatsRow("Periscope Up/Down", "p" , true );
        msg += Colors.ColorToHex(Color.cyan) + "\nGame:\n";
        msg += GameStats.GetStatsRow("Time Scaling", "1/2", false );
        msg += GameStats.GetStatsRow("Menu/Pause", "Escape", false );

        // Waits for the Display coroutine to finish before menus and the pause state are restored.
        yield return StartCoroutine(GUIInfoBox.Instance.Display(msg,true,false));

        // Restores the earlier state: the wrapper reopens its menu, a menu that was open is shown
        // again (the tutorial unpausing first), and otherwise the pause set above is lifted.
        if(inWrapper) {
            Menu.Instance.ShowMenu(false);
        }
        else if(inMenu) {
            if(GameState.State == GameState.e_GameState.Tutorial) {
                GameSettings.Instance.Unpause();
                MenuTutorial.Instance.ShowMenu();
            }
            else {
                Menu.Instance.ShowMenu();
            }
        }
        else {
            GameSettings.Instance.Unpause();
        }
        if(GameState.State == GameState.e_GameState.Tutorial) {
            Tutorial.m_paused = false;
        }
    }

}
