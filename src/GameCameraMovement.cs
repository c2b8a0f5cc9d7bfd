using System;
using System.Collections.Generic;
using InControl;
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Camera that picks and steers the current snake from mouse, touch, swipe or mapped input, and
/// places arrows at goals that lie outside the view.
/// </summary>
public class GameCameraMovement : CameraMovementBase {
    private struct GOPair {
        public GameObject m_First;
        public GameObject m_Second;
        public GOPair(GameObject a_First, GameObject a_Second) {
            m_First = a_First;
            m_Second = a_Second;
        }
    }
    public enum MouseMethods {
        Difference,
        TowardsPointer
    }
    public MouseMethods m_MouseMethod = MouseMethods.TowardsPointer;
    public bool m_SupportHurry = true; // hurry up feature
    public GameObject m_CurSnake = null;
    public GameObject m_SnakeGridHelper = null;
    public GameObject m_FinnishedLevelEffect = null;
    public GameObject m_SnakeMouseMoveHelper = null; // prefab is cloned in the end when the command is given
    public GameObject m_UndoFailed = null;
    public GameObject m_UndoSucceeded = null;
    public GameObject m_RestartLevel = null;
    public GameObject m_GoalPointer = null;
    public float m_GoalArrowPadding = 0.2f;
    public float m_GoalArrowVisibleDistance = 0.2f;
    public float m_MoveSensitivity = 0.01f; // this is for mouse-dragging
    public float m_FinnishedFadeTime = 3.1f;
    private GameObject[] m_MoveHelperInst = new GameObject[2];
    private Color m_CurSnakeColor = Color.white;
    private Vector2 m_StartTouch;
    private Vector3 m_Start;
    private GameObject m_GUI;
    private bool m_Swiping = true;
    private List<GOPair> m_GoalPointersInst = new List<GOPair>();
    private Vector2 m_LastMoveAxis = new Vector2(0,0);
    private bool m_DenyingSingle = false;
    private int m_SnakeFingerId = -1;
    private bool m_FindSnake = false;
    private bool m_Finnished = false;
    public string m_FinnishedLevel = "LevelSelector";
    public delegate void SwappedBirdDelegate();
    public event SwappedBirdDelegate SwappedBird;
    private bool m_PotentialUndo=false;
    private ScreenTransitionHandler screenTransitionHandler;

    public Color GetCurColor() {
        return m_CurSnakeColor;
    }

    public void NoPotentialUndo() {
        m_PotentialUndo = false;
    }

    public void SetCurColor(Color a_Color) {
        // A colour change drops any finger that was steering the old snake.
        m_SnakeFingerId = -1;
        m_CurSnakeColor = a_Color;
    }
    public void Start() {
        screenTransitionHandler=GetComponent<ScreenTransitionHandler>();
        GUICallbacks[] callbacks = UnityEngine.Object.FindObjectsOfType<GUICallbacks>();
        // Takes the first GUICallbacks whose object is active; with none active, the next line
        // throws.
        GUICallbacks activeCallback = Array.Find(callbacks, x=>x.gameObject.activeSelf);
        m_GUI = Utility.RecurseFind("SettingsOverlay", activeCallback.transform).gameObject;

        GridLogic grid = UnityEngine.Object.FindObjectOfType<GridLogic>();
        m_Grid = grid.gameObject;
        // Goal arrows are made once here, so goals added to the grid later get no arrow.
        grid.FinnishedLoad += GLFinnishedLoad;
        WormGoal[] goals = m_Grid.GetComponentsInChildren<WormGoal>();
        foreach(WormGoal g in goals) {
            m_GoalPointersInst.Add(
                new GOPair( // i storage, o real point
                    Instantiate(m_GoalPointer,g.transform.position,Quaternion.identity) as GameObject // storage for the pointer that points OUTSIDE the screen..
                    ,g.gameObject)
                );
        }
        for(int i=0;i<m_MoveHelperInst.Length;i++) {
            m_MoveHelperInst[i]=Instantiate(m_SnakeMouseMoveHelper) as GameObject;
            m_MoveHelperInst[i].SetActive(false);
        }
        // ResetSnake runs before FinnishedLevel because it is subscribed first.
        grid.FinnishedLevel += ResetSnake;
        grid.FinnishedLevel += FinnishedLevel;
        base.Start();
    }

    private void FinnishedLevel() {
        m_Finnished = true;
        if(m_FinnishedLevelEffect!=null)//show the finnished level fx
        {
            // Placed 1.5 units in front of the camera and parented to it so it moves with the
            // view.
            GameObject FinnishedLevelFX=GameObject.Instantiate(m_FinnishedLevelEffect,transform.position+Vector3.forward*1.5f,Quaternion.identity) as GameObject;
            FinnishedLevelFX.transform.parent=transform;
        }
        screenTransitionHandler.FadeOut(m_FinnishedLevel,m_FinnishedFadeTime);
    }

    /// <summary>
    /// Moves the selection to the next snake after the current colour; FindSnake with offset 1
    /// wraps around the list.
    /// </summary>
    private void ResetSnake() { // when we detect a change, deselect whatever we were doing
        if(m_CurSnake!=null) {
            // Unsubscribed first so SetSnake can add the handler again without doubling it.
            m_CurSnake.GetComponent<Snake>().m_DropControls-=ResetSnake;
        }
        GameObject go = FindSnake(m_CurSnakeColor, 1);
        if(go != m_CurSnake && go != null) {
            if(m_CurSnake != null) {
                m_CurSnake.GetComponent<Snake>().LostSelected();
            }
            m_CurSnake=null;
            SetSnake(go);
        }
        m_Swiping = false;
        m_SnakeFingerId=-1;
    }

    public void SetSnake(GameObject a_Snake) {
        if(m_CurSnake == a_Snake) {
            return; // same as before, nothing changes
                    //outline does not need refreshing or swap event inovations
        }
        if(m_CurSnake!=null) {
            m_CurSnake.GetComponent<Snake>().m_DropControls-=ResetSnake;
            m_CurSnake.GetComponent<Snake>().LostSelected(); // made sure the outline does not wander around into infinity
            if(SwappedBird!=null) {
                SwappedBird(); // a selected bird gives way to another
            }
        }
        m_CurSnake = a_Snake; // if it is the same colour nothing happens in terms of UI. if
        if(m_CurSnake!=null) {
            m_TargetLookAt=m_CurSnake;
            m_CurSnake.GetComponent<Snake>().m_DropControls+=ResetSnake;
            m_CurSnake.GetComponent<Snake>().GotSelected();
            m_CurSnakeColor = m_CurSnake.GetComponent<Snake>().m_SnakeColor;
        }
    }

    /// <summary>
    /// The a_Color argument is unused; the match uses m_CurSnakeColor. Color.white means no snake
    /// chosen yet.
    /// </summary>
    private GameObject FindSnake(Color a_Color, int a_Offset) {
        Snake[] snakes = m_Grid.GetComponentsInChildren<Snake>();
        if(m_CurSnakeColor==Color.white) { // if its is white, just return the first available one that is not dead yet
            for(int i=0;i<snakes.Length;i++) {
                if(!snakes[i].IsDead()) {
                    return snakes[i].gameObject;
                }
            }
        } else {
            for(int i = 0; i<snakes.Length; i++) {
                if(snakes[i].m_SnakeColor==m_CurSnakeColor
                    && !snakes[i].IsDead()) {
                    // Adding snakes.Length before the modulo keeps the index in range. With three
                    // snakes, a match at 2 and offset 1 gives (2+1+3)%3 = 0. The returned
                    // neighbour may itself be dead.
                    return snakes[(i+a_Offset+snakes.Length)%snakes.Length].gameObject;
                }
            }
        }
        // Fallback when nothing matched: the first snake, or null if it is dead or there are no
        // snakes.
        return (snakes.Length>0 && !snakes[0].IsDead()) ? snakes[0].gameObject : null;
    }

    /// <summary>
    /// Scales every mesh below a_Cur by a_Val.
    /// </summary>
    private void RecurseSetScale(Transform a_Cur,float a_Val) {
        MeshRenderer r = a_Cur.GetComponent<MeshRenderer>();
        if(r!=null) {
            a_Cur.localScale=Vector3.one*a_Val;
        }
        for(int i=0;i<a_Cur.childCount;i++) {
            RecurseSetScale(a_Cur.GetChild(i),a_Val);
        }
    }

    private void PositionMoveHelper(int a_Idx,Vector3 a_Diff,Vector3 a_SnakePos,Quaternion a_Rot) {
        Transform cur = m_MoveHelperInst[a_Idx].transform;
        cur.localPosition = a_SnakePos;
        // The drag length is capped at one cell, so arrow offset and scale stay within 0..1.
        float alpha = Mathf.Min(1.0f,a_Diff.magnitude);
        Transform arrow = cur.Find("MovingArrow");
        arrow.transform.localPosition = new Vector3(alpha, 0.0f, -2.0f); // equivalent to alpha in this case
        cur.localRotation = a_Rot;
        RecurseSetScale(cur,alpha);
    }

    private void GLFinnishedLoad() { // just wait a update with this, it looks prettier, less jittery. and the whole
        // Selection waits until the next UpdateImpl.
        m_FindSnake = true;
        // grid logic is resolved by then ...
    }

    private void DoTowardsPointer() {
        GridLogic grid = m_Grid.GetComponent<GridLogic>();
        Camera cam = GetComponent<Camera>();
        if(Input.GetMouseButtonDown(0) && !UIInteracting()) { // before anything, set the snake found by the clicking position
            Ray r = cam.ScreenPointToRay(Input.mousePosition);
            r.direction = m_Grid.transform.worldToLocalMatrix*r.direction;
            r.origin = m_Grid.transform.worldToLocalMatrix.MultiplyPoint(r.origin);
            // Projects the ray onto the grid's local z=0 plane. With origin z = -10 and direction
            // z = 0.5, t = |10/0.5| = 20, which lands on z=0. A ray parallel to the plane divides
            // by zero.
            Vector3 ptOnPlane = r.origin+r.direction*Math.Abs(1.0f/r.direction[2]*r.origin[2]);
            List<GameObject> objList = grid.WhatOccupies(new Point2DI(ptOnPlane));
            GameObject snk = objList.Find(x => x.GetComponent<Snake>() != null);
            if(snk!=null) {
                SetSnake(snk.gameObject);
                m_TargetLookAt = m_CurSnake;//look at
            }
            m_Swiping = false;
            m_Start = Input.mousePosition;
        } else if(Input.GetMouseButton(0) && m_CurSnake != null && !m_Swiping && grid.IsResolved() && !UIInteracting()) {
            Ray r = cam.ScreenPointToRay(Input.mousePosition);
            r.direction = m_Grid.transform.worldToLocalMatrix*r.direction;
            r.origin = m_Grid.transform.worldToLocalMatrix.MultiplyPoint(r.origin);
            Vector3 ptOnPlaneMouse = r.origin+r.direction*Math.Abs(1.0f/r.direction[2]*r.origin[2]);
            r = cam.ScreenPointToRay(m_Start);
            r.direction = m_Grid.transform.worldToLocalMatrix*r.direction;
            r.origin = m_Grid.transform.worldToLocalMatrix.MultiplyPoint(r.origin);
            Vector3 ptOnPlaneStart = r.origin+r.direction*Math.Abs(1.0f/r.direction[2]*r.origin[2]);
            // position the move helper in the middle
            for(int i=0;i<m_MoveHelperInst.Length;i++) {
                m_MoveHelperInst[i].SetActive(true);
            }// just position, do not move or anything else like that
            Vector3 snakePos = m_CurSnake.transform.position;
            // Start minus current, so the snake moves against this vector; see the negated steps
            // below.
            Vector3 diff = ptOnPlaneStart-ptOnPlaneMouse;// get the movement in hexas
            if(diff.x>0) {
                PositionMoveHelper(0,new Vector3(diff.x,0),snakePos,Quaternion.AngleAxis(180.0f,Vector3.forward));
            } else {
                PositionMoveHelper(0,new Vector3(diff.x,0),snakePos,Quaternion.identity);
            }
            if(diff.y>0) {
                PositionMoveHelper(1,new Vector3(0,diff.y),snakePos,Quaternion.AngleAxis(-90.0f,Vector3.forward));
            } else {
                PositionMoveHelper(1,new Vector3(0,diff.y),snakePos,Quaternion.AngleAxis(90.0f,Vector3.forward));
            }
            int idx = (Mathf.Abs(diff.x)>Mathf.Abs(diff.y))?0:1;
            // No move until the drag goes past one cell on its main axis.
            if(Mathf.Abs(diff[idx])>1.0f) {
                int other = (idx+1)%2;
                Point2DI step = new Point2DI();//start from snake, move in here
                // The cast truncates toward zero; since |diff| > 1 here, the step is non-zero
                // before it is normalized.
                step[idx]=(int)diff[idx];
                step[other]=0;
                step.Normalize();
                Point2DI otherStep = new Point2DI();//start from snake, move in here
                otherStep[other]=(int)diff[other];
                otherStep[idx]=0;
                otherStep.Normalize();
                // If the main-axis move fails, the other axis is tried, but only when it also goes
                // past one cell. The anchor resets only after a successful move, so one long drag
                // can give several steps.
                if(
                    m_CurSnake.GetComponent<Snake>().Move(-step)
                    ||
                    Mathf.Abs(diff[other])>1.0f && m_CurSnake.GetComponent<Snake>().Move(-otherStep)
                    ) {
                    m_Start = Input.mousePosition;
                }
            }
        } else if(Input.GetMouseButtonUp(0) && !UIInteracting()) {// if MouseUp is throuh without previous ondown
            // Ends a mouse drag; while m_Swiping is true, the hold-drag branch above is skipped.
            m_Swiping = true;
        } else if(Input.touchCount == 1 && !m_DenyingSingle) {
            Touch fing = Input.touches[0];
            if(fing.phase == TouchPhase.Began) {
                Ray r = cam.ScreenPointToRay(fing.position);
                r.direction = m_Grid.transform.worldToLocalMatrix*r.direction;
                r.origin = m_Grid.transform.worldToLocalMatrix.MultiplyPoint(r.origin);
                Point2DI touchCell = new Point2DI(r.origin+r.direction*Math.Abs(1.0f/r.direction[2]*r.origin[2]));
                List<GameObject> objList = grid.WhatOccupies(touchCell);
                GameObject snk = objList.Find(x => x.GetComponent<Snake>() != null);
                m_StartTouch=fing.position;
                if(snk != null) {
                    SetSnake(snk.gameObject);
                    // Both branches set swiping, so a touch that begins always acts as a swipe and
                    // never as a hold.
                    m_Swiping = true;
                } else {
                    m_Swiping = true;
                }
            } else if(m_CurSnake != null && grid.IsResolved()) {
                Ray r = cam.ScreenPointToRay(fing.position);
                r.direction = m_Grid.transform.worldToLocalMatrix*r.direction;
                r.origin = m_Grid.transform.worldToLocalMatrix.MultiplyPoint(r.origin);
                Vector3 ptOnPlane = r.origin+r.direction*Math.Abs(1.0f/r.direction[2]*r.origin[2]);
                Vector3 snakeCell = (Vector3)grid.GetPosition(m_CurSnake.gameObject);
                // A hold must be more than 0.7 cells away from the snake before it steers.
                if(!m_Swiping && (ptOnPlane - snakeCell).magnitude>0.7f) {//if we come from the swipe we expect that shit to be null - the success of a finger swipe invalidates a hold
                    Point2DI clicked = new Point2DI(ptOnPlane);
                    Point2DI diff = (clicked-snakeCell).Normalize();
                    if(!diff.Equals(new Point2DI(0,0))) {
                        m_CurSnake.GetComponent<Snake>().Move(diff);
                    }
                } else if(m_Swiping && fing.phase==TouchPhase.Ended) {// dual touch is invalidated by "m_DenyingSingle", so not checked for
                    // A swipe must cover more than 40 pixels; shorter lifts are ignored.
                    if((m_StartTouch-fing.position).magnitude>40.0f) {
                        Vector2 diff = fing.position-m_StartTouch;
                        diff.Normalize();
                        float rad = (float)Math.Atan2(diff.y,diff.x);
                        // Quarter-pi bounds split the circle into four 90-degree sectors. Angles
                        // exactly on a bound, and the left sector, fall through to (-1,0).
                        float bound = (float)Math.PI/4.0f;//eight zones
                        Point2DI step;
                        if(rad>bound &&rad<Math.PI-bound) {
                            step = new Point2DI(0,1);
                        } else if(rad<bound && rad > -bound) {
                            step = new Point2DI(1,0);
                        } else if(rad> -bound*3&&rad<-bound) { // a circle is 360, we already have 90*2 covered in the above ifs
                            step = new Point2DI(0,-1);
                        } else {
                            step = new Point2DI(-1,0);
                        }
                        m_CurSnake.GetComponent<Snake>().Move(step);
                        m_TargetLookAt = m_CurSnake;// look at it, it looks a lot cooler
                    }
                }
            }
        } else { // no fingers in here - if there were, we would be in the above branch
            for(int i = 0; i<m_MoveHelperInst.Length; i++) {
                m_MoveHelperInst[i].SetActive(false);
            }
        }
    }

    public void Move(Vector3 a_Dir) {
        // Moves are ignored while the grid is still resolving a previous step.
        if(m_CurSnake && m_Grid.GetComponent<GridLogic>().IsResolved()) {
            m_CurSnake.GetComponent<Snake>().Move(a_Dir);
        }
    }

    bool UIInteracting() {
        return false; // nothing for N-Gon island...
    }

    private void UpdateImpl() {

        if(m_FindSnake) { // find the snake to lock at if we are in the update frame after a fresh load
            GameObject snk = FindSnake(m_CurSnakeColor, 0);
            if(snk) {
                SetSnake(snk);
            }
            m_FindSnake = false;
        }
        HandleLookAt();
        // Clip runs here before the GUI check, so the camera stays clamped even while the settings
        // overlay is open.
        Clip();
        if(m_GUI.activeSelf) {
            return;
        }
        // After the finish, input only speeds up the fade and nothing else is processed.
        if(m_Finnished && m_SupportHurry) // if the level was finnished and the player wants to hurry up, process it
        {
            bool should_hurry = Input.GetMouseButtonDown(0)|| Input.anyKeyDown;
            for(int i = 0; !should_hurry && i<Input.touchCount; ++i) {
                should_hurry = Input.touches[i].phase==TouchPhase.Began;
            }
            if(should_hurry) {
                screenTransitionHandler.Hurry();
            }
            return;
        }
        // One finger is denied from the moment a second touches down until all fingers are lifted.
        if(Input.touchCount==0) { // so somehow we need to check how often the user knocks on the screen, if its two or more the pan deacitvation value is set to true
            m_DenyingSingle = false; // all good, hands gone ( or some error happened w.r.t. touches )
        } else if(Input.touchCount>1) {
            m_DenyingSingle = true; // too many hands - deny anything else but two-finger movement
        }
        if(MappedInput.Instance().m_ResetLevel.WasPressed) { // restart the level when escape is pressed
            // Setting step 0 restarts the level through GridLogic.
            m_Grid.GetComponent<GridLogic>().CurrentStep = 0;
            return;
        }
        HandlePan();
        HandleZoom();
        DoTowardsPointer();
        // Clipped again because pan, zoom and the pointer code can move the camera.
        Clip();
        GridLogic grid = m_Grid.GetComponent<GridLogic>();
        // Bird change, moves and undo wait until the grid has resolved.
        if(!grid.IsResolved()) {
            return;
        }
        if(MappedInput.Instance().m_ChangeBird.WasPressed) {
            GameObject nextSnake = FindSnake(m_CurSnakeColor, 1);
            if(nextSnake) {
                SetSnake(nextSnake);
            }
        } else if(m_CurSnake&&!MappedInput.Instance().m_Accept.IsPressed&&MappedInput.Instance().m_Move.WasPressed) {
            Point2DI pt = new Point2DI((Vector3)(Vector2)MappedInput.Instance().m_Move).Normalize();

            m_CurSnake.GetComponent<Snake>().Move(pt);
            m_TargetLookAt = m_CurSnake; // look at it
            m_LastMoveAxis = (Vector2)pt;//for undo
        }
        int stepChange = 0;
        if(MappedInput.Instance().m_Undo.WasPressed||Input.GetMouseButtonDown(2)) {
            // Undo stops at step 0; the middle mouse button also triggers it.
            if(grid.CurrentStep>0) {
                stepChange = -1;
                m_GUI.SendMessage("UndoEffect",SendMessageOptions.DontRequireReceiver);
            }
        }

        if(stepChange != 0) {
            grid.CurrentStep+=stepChange;
        }
    }
    void Update() {
        UpdateImpl();
        Camera c =GetComponent<Camera>();
        // Arrows are clamped to the view's half-extents minus padding. They show only when the
        // goal lies beyond the half-extents plus the visible distance, so a goal just past the
        // edge shows no arrow.
        float xm = c.orthographicSize*c.aspect-m_GoalArrowPadding; // distance left to right
        float ym = c.orthographicSize-m_GoalArrowPadding; // up to down
        float xM = c.orthographicSize*c.aspect+m_GoalArrowVisibleDistance;
        float yM = c.orthographicSize+m_GoalArrowVisibleDistance;
        Vector3 mypos = gameObject.transform.position;
        foreach(GOPair i in m_GoalPointersInst) {
            Vector3 gpos =i.m_Second.transform.position;
            Vector3 diff = gpos-mypos;
            diff.z=0;
            bool vis = Mathf.Abs(diff.x)>xM || Mathf.Abs(diff.y)>yM;
            i.m_First.transform.SendMessage("Visible",vis,SendMessageOptions.DontRequireReceiver);
            diff.x=Mathf.Clamp(diff.x,-xm,xm);
            diff.y=Mathf.Clamp(diff.y,-ym,ym);
            // One unit along z from the camera, so the arrow renders in front of the grid.
            diff = new Vector3(diff.x+mypos.x,diff.y+mypos.y,mypos.z+1);// +1 is the nicer location ...
            i.m_First.transform.position = diff;
            if(vis) {
                Vector3 dir = new Vector3(gpos.x-diff.x,gpos.y-diff.y,0).normalized; // as we can only see the rotation on the plane, only x and y are of importance
                // The 90-degree offset turns sprites that point up to face along dir.
                float angle = Mathf.Atan2(dir.y,dir.x)*Mathf.Rad2Deg-90; // i dont know why i need the 90 here - sprites
                i.m_First.transform.rotation = Quaternion.Euler(0.0f,0.0f,angle);
            }
        }
    }
}
