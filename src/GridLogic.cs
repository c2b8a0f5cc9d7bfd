/*
 * Keeps a puzzle grid that maps cells to the game objects covering them, moves and pushes objects
 * across it, drops unsupported ones each frame, and records each settled board as an undoable
 * step. Objects enter through Add or Setup, which register their shape cells in m_Grid, their
 * origin in m_Positions, and their resolvers and fallers. Moves go through TryMoveNewShape or
 * MoveObjectToCell, which keep both maps in step and fire per-cell callbacks. Update waits until
 * all IIsResolved parts and gravity have settled, then either finishes the level or serialises the
 * objects in m_CurrentTransient into a MemoryStream. Setting CurrentStep rebuilds those objects
 * from a stored stream, and quitting or pausing hands the stream list to SaveStateManager.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
#pragma warning disable 0219

public class GridLogic : MonoBehaviour {
    /// <summary>
    /// m_Width and m_Height bound the playfield in WhatOccupies: cells with X in [0, m_Width) and Y
    /// in [0, m_Height) are inside, and everything else reports the grid itself as occupant.
    /// </summary>
    public float m_Width;
    public float m_Height;
    /// <summary>
    /// m_DeathY is the kill line: a falling object with any cell at Y at or below it is sent
    /// "Kill", and TryMoveNewShape refuses moves whose target origin is at or below it.
    /// </summary>
    public float m_DeathY;
    /// <summary>
    /// Counts down in Update; it starts at m_FoodInitDelay and is reset to m_FoodSpawnDelay after
    /// each food spawn.
    /// </summary>
    private float m_CurSpawnDelay = 0;
    /// <summary>
    /// Opened in OnEnable and closed in OnDisable; the step setter, SaveBoard and level completion
    /// log events on it, so they rely on the component having been enabled.
    /// </summary>
    private DataTracker.Stamp m_Tracking;

    /// <summary>
    /// Hands the undo history, level name and current step to SaveStateManager and saves it, so
    /// Setup can resume from that step on the next launch; OnApplicationPause runs the same code.
    /// </summary>
    void OnApplicationQuit() {
        Utility.Log("On Quit");
        SaveStateManager.Instance().m_SavedStates = m_SavedStates;
        SaveStateManager.Instance().LastLevelLoaded = m_LoadedLevel;
        SaveStateManager.Instance().m_Step = m_CurrentStep;
        SaveStateManager.Instance().Save();
    }
    void OnEnable() {
        m_Tracking = DataTracker.Instance().GetRoot().StartSubStamp("Started level");
        m_Tracking.SetAttribute("Level", Application.loadedLevelName);
    }
    void OnDisable() {
        m_Tracking.Close();
    }

    /// <summary>
    /// Raised after Setup has added the initial children, and again after each savestate load in
    /// the CurrentStep setter.
    /// </summary>
    public delegate void FinnishedLoadDelegate();
    public event FinnishedLoadDelegate FinnishedLoad;

    /// <summary>
    /// Handlers run when a changed board has settled; setting a_StillUnresolved to true makes
    /// Update return before marking the step resolved, so the check repeats next frame.
    /// </summary>
    public delegate void ResolvedStepDelegate(ref bool a_StillUnresolved);
    public event ResolvedStepDelegate ResolvedStep;

    public delegate void FinnishedLevelDelegate();
    public event FinnishedLevelDelegate FinnishedLevel;

    /// <summary>
    /// a_From is null when an object appears in a cell without leaving one (AddGrid, or a shape
    /// that grew), and a_To is null when it leaves without entering another (RemoveGrid, or a shape
    /// that shrank).
    /// </summary>
    public delegate void CellChanged(Point2DI a_From, Point2DI a_To, GameObject a_Object);
    /// <summary>
    /// One cell of m_Grid: the objects currently covering it plus the subscribers notified on enter
    /// and leave.
    /// </summary>
    class GridEntry {
        public List<GameObject> GOs = new List<GameObject>();
        public CellChanged CellEntered;
        public CellChanged CellLeft;
    }

    /// <summary>
    /// Creates the cell entry on demand so callbacks can be registered on cells nothing occupies
    /// yet; this class never removes entries, so the subscription survives objects leaving.
    /// </summary>
    public void SubCellEntered(Point2DI a_Cell, CellChanged a_Callback) {
        if (!m_Grid.ContainsKey(a_Cell)) {
            m_Grid.Add(a_Cell, new GridEntry());
        }
        m_Grid[a_Cell].CellEntered += a_Callback;
    }
    /// <summary>
    /// The cell entry must already exist; the dictionary indexer throws KeyNotFoundException for a
    /// cell that was never subscribed or occupied.
    /// </summary>
    public void UnSubCellEntered(Point2DI a_Cell, CellChanged a_Callback) {
        m_Grid[a_Cell].CellEntered -= a_Callback;
    }
    public void SubCellLeft(Point2DI a_Cell, CellChanged a_Callback) {
        if (!m_Grid.ContainsKey(a_Cell)) {
            m_Grid.Add(a_Cell, new GridEntry());
        }
        m_Grid[a_Cell].CellLeft += a_Callback;
    }
    public void UnSubCellLeft(Point2DI a_Cell, CellChanged a_Callback) {
        m_Grid[a_Cell].CellLeft -= a_Callback;
    }

    /// <summary>
    /// Only objects tracked as transient (those with an ISavesState component) count; level
    /// geometry without one returns false even while it is on the grid.
    /// </summary>
    public bool ContainsGameObject(GameObject a_GO) {
        return null != m_CurrentTransient.Find( x => x == a_GO );
    }

    /// <summary>
    /// Returns the origin cell recorded by AddGrid and moves; an object not on the grid gets a
    /// freshly constructed Point2DI rather than an exception.
    /// </summary>
    public Point2DI GetPosition(GameObject a_GO) {
        if (m_Positions.ContainsKey(a_GO)) {
            return m_Positions[a_GO];
        } else {
            return new Point2DI();
        }
    }


    /// <summary>
    /// Cell to occupants map; a cell may hold several objects at once.
    /// </summary>
    private SortedDictionary<Point2DI, GridEntry> m_Grid = new SortedDictionary<Point2DI, GridEntry>();
    /// <summary>
    /// Objects whose state SaveBoard serialises and which are destroyed and rebuilt when a step is
    /// loaded.
    /// </summary>
    private List<GameObject> m_CurrentTransient = new List<GameObject>();
    //yay wraparounds
    class GOComporarer : IComparer<GameObject> {
        /// <summary>
        /// Orders by instance ID with explicit comparisons instead of subtracting the IDs, which
        /// could overflow for large IDs of opposite sign.
        /// </summary>
        public int Compare(GameObject x, GameObject y) {
            return x.GetInstanceID() == y.GetInstanceID() ? 0 : x.GetInstanceID() < y.GetInstanceID() ? -1 : 1;
        }
    }
    /// <summary>
    /// Each object's origin cell; shape offsets are added to it to get the covered cells.
    /// </summary>
    private SortedDictionary<GameObject, Point2DI> m_Positions = new SortedDictionary<GameObject, Point2DI>(new GOComporarer());
    /// <summary>
    /// Falling entries from the previous ApplyGravity call, used to tell which objects have just
    /// stopped falling.
    /// </summary>
    private List<ResolveGravData> m_LastResolve = new List<ResolveGravData>();
    /// <summary>
    /// Hash of the last board stored by SaveBoard or read by a load; a new board is stored only if
    /// its hash differs.
    /// </summary>
    private byte[] m_LastHash = new byte[Murmur3.READ_SIZE];

    /// <summary>
    /// Set by the first Update, which then runs Setup instead of the normal frame logic.
    /// </summary>
    private bool m_Setup = false;

    // what objects (may) be falling
    private HashSet<GameObject> m_Falling = new HashSet<GameObject>();

    /// <summary>
    /// Set by DenyMove and consumed by the next Update, which reloads the current step.
    /// </summary>
    private bool m_Denied = false;

    // list of MemoryStreams with savestates
    private List<MemoryStream> m_SavedStates = new List<MemoryStream>();

    /// <summary>
    /// Index into m_SavedStates of the board currently shown; -1 until the first SaveBoard stores
    /// step 0.
    /// </summary>
    int m_CurrentStep = -1;
    string m_LoadedLevel;

    /// <summary>
    /// Broadcasts Setup to each direct child and registers it at the cell given by its local
    /// position, then raises FinnishedLoad before the history is restored or started.
    /// </summary>
    private void Setup() {
        SaveStateManager.Instance().LastLevelLoaded = Application.loadedLevelName;
        Application.targetFrameRate = 60;
        for (int i = 0; i < transform.childCount; ++i) {
            Transform t = transform.GetChild(i);
            t.gameObject.BroadcastMessage("Setup", SendMessageOptions.DontRequireReceiver);
            _Add(t.gameObject);
        }

        if (FinnishedLoad != null) {
            FinnishedLoad.Invoke();
        }
        m_LoadedLevel = Application.loadedLevelName;
        // Resumes a saved session only in a built player with a stored step above 0; the stored
        // values are then reset so a later launch starts a fresh history.
        if (!Application.isEditor && SaveStateManager.Instance().m_Step > 0) {
            m_SavedStates = SaveStateManager.Instance().m_SavedStates;
            CurrentStep = SaveStateManager.Instance().m_Step; // this will load the savestate
            SaveStateManager.Instance().m_Step = 0;
            SaveStateManager.Instance().m_SavedStates = new List<MemoryStream>();
        } else {
            // Fresh start: stores the initial board as step 0 (if its hash differs from
            // m_LastHash) and queues every Food child, including inactive ones, for timed
            // spawning.
            SaveBoard();

            base.GetComponentsInChildren(true, m_SpawningFood);
            // Spreads the configured delay over the foods: 0.5 with 5 foods gives one spawn every
            // 0.1 s; with no foods the float division yields infinity, but the queue is then empty
            // and nothing spawns.
            m_FoodSpawnDelay = m_FoodSpawnDelay / m_SpawningFood.Count;
            m_CurSpawnDelay = m_FoodInitDelay;

        }
    }

    /// <summary>
    /// Registers a_GO at a_Position: each shape cell gets the object and fires CellEntered with a
    /// null origin, the object is activated, grid-notified components are told, IIsResolved
    /// components join the resolution check and DynamicOccupier objects become gravity candidates.
    /// </summary>
    private void AddGrid(GameObject a_GO, Point2DI a_Position) {
        Transform t = a_GO.transform;
        var shape = IOccupier.GetShape(t.gameObject);
        m_Positions[a_GO] = a_Position;
        foreach (Point2DI shapepoint in shape) {
            Point2DI occupied = a_Position + shapepoint;
            if (!m_Grid.ContainsKey(occupied)) {
                m_Grid.Add(occupied, new GridEntry());
            }
            GridEntry entry = m_Grid[occupied];
            entry.GOs.Add(t.gameObject);
            if (entry.CellEntered != null) {
                entry.CellEntered(null, occupied, t.gameObject);
            }
        }
        a_GO.SetActive(true);
        foreach (var c in a_GO.GetComponents<Component>()) {
            if (c is IGridEntryNotified) {
                (c as IGridEntryNotified).AddedGrid();
            }
            if (c is IIsResolved) {
                m_ToResolve.Add(c as IIsResolved);
            }
        }
        if (a_GO.GetComponent<DynamicOccupier>() != null) {
            m_Falling.Add(a_GO);
        }
    }

    /// <summary>
    /// Like AddGrid, but objects carrying any ISavesState component are also tracked as transient,
    /// so SaveBoard stores them and step loads replace them.
    /// </summary>
    public void Add(GameObject a_GO, Point2DI a_Position) {
        AddGrid(a_GO, a_Position);
        foreach (var c in a_GO.GetComponents<Component>()) {
            if (c is ISavesState) {
                m_CurrentTransient.Add(a_GO);
                break;
            }
        }
    }

    private void _Add(GameObject a_GO) {
        // Uses the child's local position converted to a Point2DI as its origin cell.
        Add(a_GO, new Point2DI(a_GO.transform.localPosition));
    }

    /// <summary>
    /// Inverse of AddGrid; a_GO must be on the grid, since its position and each of its cells are
    /// read through indexers that throw for missing keys. It is also dropped from m_LastResolve so
    /// it is not later sent StoppedFalling.
    /// </summary>
    private void RemoveGrid(GameObject a_GO) {
        Transform t = a_GO.transform;
        var shape = IOccupier.GetShape(a_GO);
        Point2DI mypositition = m_Positions[a_GO];
        foreach (Point2DI shapepoint in shape) {
            Point2DI occupied = mypositition + shapepoint;
            GridEntry entry = m_Grid[occupied];
            entry.GOs.Remove(t.gameObject);
            if (entry.CellLeft != null) {
                entry.CellLeft(occupied, null, t.gameObject);
            }
        }
        a_GO.SetActive(false);
        foreach (var c in a_GO.GetComponents<Component>()) {
            if (c is IGridEntryNotified) {
                (c as IGridEntryNotified).RemovedGrid();
            }
            if (c is IIsResolved) {
                m_ToResolve.Remove(c as IIsResolved);
            }
        }
        if (a_GO.GetComponent<DynamicOccupier>() != null) {
            m_Falling.Remove(a_GO);
        }
        m_Positions.Remove(a_GO);
        m_LastResolve.RemoveAll(x => x.GO == a_GO);
    }

    /// <summary>
    /// Also removes the object from the food spawn queue and the transient list, so it is neither
    /// spawned nor saved afterwards.
    /// </summary>
    public void Remove(GameObject a_GO) {
        RemoveGrid(a_GO);
        Food food = a_GO.GetComponent<Food>();
        if (food != null) {
            m_SpawningFood.Remove(food);
        }
        foreach (var c in a_GO.GetComponents<Component>()) {
            if (c is ISavesState) {
                m_CurrentTransient.Remove(a_GO);
                break;
            }
        }
    }

    /// <summary>
    /// Foods waiting to be spawned; Update takes them from the end of the list.
    /// </summary>
    List<Food> m_SpawningFood = new List<Food>();

    public float m_FoodSpawnDelay = 0.5f;
    public float m_FoodInitDelay = 0.5f;

    /// <summary>
    /// Reading gives the current history index; writing loads that stored board.
    /// </summary>
    public int CurrentStep {
        get { return m_CurrentStep; }
        set {
            // There is no step below 0; callers such as GUICallbacks leave that bound to this setter.
            if (value < 0) {
                return; // retardation prevented
            }
            // Clearing the spawn queue first stops Update spawning food while the board is
            // rebuilt.
            m_SpawningFood.Clear();
            m_LastResolve.Clear();

            m_Tracking.AtomicEvent("Stepped").SetAttribute("Step", value.ToString());

            // get rid of transient objects
            foreach (var go in m_CurrentTransient) {
                // RemoveGrid runs before Destroy so cell callbacks and IGridEntryNotified
                // components see the object leave the grid.
                RemoveGrid(go);
                Destroy(go);
            }
            m_CurrentTransient.Clear();
            // load a savestate
            MemoryStream stream = m_SavedStates[value];
            stream.Seek(0, SeekOrigin.Begin);
            BinaryReader read = new BinaryReader(stream);
            ASCIIEncoding encoding = new ASCIIEncoding();
            Color oldcol = new Color();
            oldcol.r = read.ReadSingle();
            oldcol.g = read.ReadSingle(); //the crap.
            oldcol.b = read.ReadSingle();
            oldcol.a = read.ReadSingle();

            // Objects are read until only the trailing hash remains, so every stored stream must
            // end with exactly READ_SIZE hash bytes; SaveBoard writes them before adding a stream.
            while (stream.Position != stream.Length - Murmur3.READ_SIZE) {
                Point2DI position = new Point2DI();
                position.Load(ref read);
                long nameposition = stream.Position;
                string name = read.ReadString();
                // SaveStateManager maps the saved name to a Resources path, and the clone is
                // renamed to the prefab name so the next SaveBoard writes the same name again.
                name = SaveStateManager.Instance().FlatToPath(name);
                var go_resource = Resources.Load<GameObject>(name);
                GameObject go = Instantiate(go_resource) as GameObject;
                go.name = go_resource.name;
                go.transform.parent = transform;
                List<Component> comps = new List<Component>(go.GetComponents<Component>());
                comps.OrderBy(x => PlatformSpecific.Type.GetGUID(x.GetType()));
                // Each ISavesState reads its bytes in the order the components are listed,
                // mirroring the write loop in SaveBoard.
                foreach (Component c in comps) {
                    if (c is ISavesState) {
                        ISavesState ss = c as ISavesState;
                        ss.Load(ref read);
                    }
                }
                m_CurrentTransient.Add(go);
                // Loaded objects go straight to the transient list and AddGrid, so every object
                // read from the stream is treated as transient.
                AddGrid(go, position);
            }
            // Keeping the loaded hash means an unchanged board after an undo does not create a new
            // step.
            m_LastHash = read.ReadBytes(Murmur3.READ_SIZE);
            // The colour of the bird selected at the loaded step, read from the stream, is put back.
            GameObject.Find("GameCamera").GetComponent<GameCameraMovement>().SetCurColor(oldcol);
            if (FinnishedLoad != null) {
                FinnishedLoad();
            }
            m_CurrentStep = value;
            // Each Food now under the grid gets Hurry(0) on its FruitLegacyController, and the
            // queue is emptied so Update starts no spawn afterwards.
            base.GetComponentsInChildren(m_SpawningFood);
            foreach (Food food in m_SpawningFood) {
                food.GetComponentInChildren<FruitLegacyController>().Hurry(0);
            }
            m_SpawningFood.Clear();
        }
    }

    /// <summary>
    /// Highest loadable step; -1 while the history is empty.
    /// </summary>
    public int MaxStep {
        get {
            return m_SavedStates.Count - 1;
        }
    }

    /// <summary>
    /// A cell outside the bounds reports this grid object as occupant, so callers can treat the
    /// border like a wall; with m_Width 8, X 8 is outside. An in-bounds empty cell gives an empty
    /// list, and the returned list is a copy callers may change.
    /// </summary>
    public List<GameObject> WhatOccupies(Point2DI a_Point) {
        List<GameObject> ret = new List<GameObject>();
        if (a_Point.X >= m_Width || a_Point.Y >= m_Height || a_Point.Y < 0 || a_Point.X < 0) {
            ret.Add(this.gameObject);
        } else if (m_Grid.ContainsKey(a_Point)) {
            ret = new List<GameObject>(m_Grid[a_Point].GOs);
        }

        return ret;
    }

    public bool IsSetup() {
        return m_Setup;
    }

    /// <summary>
    /// Serialises each transient object into a new MemoryStream while feeding positions, shape
    /// offsets and names into a Murmur3 hash; the stream joins the history only if that hash
    /// differs from m_LastHash.
    /// </summary>
    private void SaveBoard() {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        Murmur3 stepHash = new Murmur3();
        ASCIIEncoding encoding = new ASCIIEncoding();
        Color c = GameObject.Find("GameCamera").GetComponent<GameCameraMovement>().GetCurColor();
        writer.Write(c.r);
        writer.Write(c.g);
        writer.Write(c.b);
        writer.Write(c.a);
        foreach (GameObject go in m_CurrentTransient) {
            Point2DI pos = m_Positions[go];
            pos.Save(ref writer);
            // Each coordinate has 65500 added before it is converted to bytes and hashed.
            stepHash.ComputeHash(BitConverter.GetBytes(pos.X + 65500));
            stepHash.ComputeHash(BitConverter.GetBytes(pos.Y + 65500));
            var shape = IOccupier.GetShape(go);
            foreach (Point2DI p in shape) {
                stepHash.ComputeHash(BitConverter.GetBytes(p.X + 65500));
                stepHash.ComputeHash(BitConverter.GetBytes(p.Y + 65500));
            }
            string name = go.name;
            stepHash.ComputeHash(encoding.GetBytes(name));
            long namepos = stream.Position;
            writer.Write(name);
            List<Component> comps = new List<Component>(go.GetComponents<Component>());
            comps.OrderBy(x => PlatformSpecific.Type.GetGUID(x.GetType()));
            foreach (Component comp in comps) {
                if (comp is ISavesState) {
                    var ss = comp as ISavesState;

                    ss.Save(ref writer);
                }
            }
        }
        byte[] hash = stepHash.Bake();
        bool differ = false;
        for (int i = 0; i < hash.Length; ++i) {
            if (hash[i] != m_LastHash[i]) {
                differ = true;
                break;
            }
        }
        // A new board becomes step m_CurrentStep + 1 and any later steps are discarded: with five
        // steps (0 to 4) and current step 2, steps 3 and 4 are removed and the new board becomes
        // step 3.
        if (differ) {
            writer.Write(hash);
            m_LastHash = hash;
            m_CurrentStep++;
            m_Tracking.AtomicEvent("Completed move").SetAttribute("Step", m_CurrentStep.ToString());
            if (m_SavedStates.Count > m_CurrentStep) {
                m_SavedStates.RemoveRange(m_CurrentStep, m_SavedStates.Count - m_CurrentStep);
            }
            m_SavedStates.Add(stream);
        }
    }

    /// <summary>
    /// Push test for one object moving by a_Dir: true if any target cell holds a Static occupier or
    /// a non-pushable Dynamic one; pushable Dynamic occupants are added to a_NotSupporting, the
    /// move set. a_Pusher's own cells are ignored, and while checking the pusher itself Food is
    /// skipped, neither blocking nor pushed.
    /// </summary>
    private bool FindSupporting(GameObject a_Pusher, GameObject a_GO, HashSet<GameObject> a_NotSupporting, Point2DI a_Dir, Point2DI a_From, List<Point2DI> a_Shape) {
        for (int i = 0; i < a_Shape.Count; ++i) {
            Point2DI shapepos = a_Shape[i];
            Point2DI occupies = a_From + shapepos + a_Dir;
            if (m_Grid.ContainsKey(occupies)) {
                foreach (GameObject candidate in m_Grid[occupies].GOs) {
                    if (a_Pusher == candidate) { continue; } // Snake tail will conflict head otherwise
                    IOccupier occ = candidate.GetComponent<IOccupier>();
                    if (occ != null) {
                        if (a_GO != a_Pusher || !occ.GetComponent<Food>()) { // making sure we don't block any progress if pushing something otherwise same type
                            if (occ.Type == IOccupier.EType.Static || (occ.Type == IOccupier.EType.Dynamic && !occ.m_Pushable)) // BOTH, not single! will hurt dynamics
                            {
                                return true;
                            } else {
                                if (occ.Type == IOccupier.EType.Dynamic && !a_NotSupporting.Contains(candidate)) {
                                    a_NotSupporting.Add(candidate);
                                }
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Gravity test for one object: true if it rests on something fixed; otherwise Dynamic objects
    /// directly below are collected in a_NotSupporting so ApplyGravity can decide later whether
    /// they hold it up.
    /// </summary>
    private bool FindSupportingFall(GameObject a_GO, HashSet<GameObject> a_NotSupporting, Point2DI a_From, List<Point2DI> a_Shape) {
        Point2DI dir = new Point2DI(0, -1);
        // A Snake whose origin cell holds an open WormGoal counts as supported and does not fall.
        if (a_GO.GetComponent<Snake>()) {
            var goal = m_Grid[a_From].GOs.Find(x => x.GetComponent<WormGoal>() != null);
            if (goal != null && goal.GetComponent<WormGoal>().m_Open) {
                return true;
            }
        }
        for (int i = 0; i < a_Shape.Count; ++i) {
            Point2DI shapepos = a_Shape[i];
            // parts not facing in the fall direction donw need to be supported
            if (a_Shape.Find(x => x.Equals(shapepos + dir)) != null) {
                continue;
            }
            Point2DI occupies = a_From + shapepos + dir;
            if (m_Grid.ContainsKey(occupies)) {
                foreach (GameObject candidate in m_Grid[occupies].GOs) {
                    IOccupier occ = candidate.GetComponent<IOccupier>();
                    if (occ != null) {
                        // Only Static occupiers whose Blocks accepts a_GO give support; Static
                        // ones that do not block are ignored, and Dynamic ones are deferred.
                        if (occ.Type == IOccupier.EType.Static && occ.Blocks(a_GO)) {
                            return true;
                        } else {
                            if (occ.Type == IOccupier.EType.Dynamic && !a_NotSupporting.Contains(candidate)) {
                                a_NotSupporting.Add(candidate);
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// A falling candidate and the Dynamic objects found directly beneath it.
    /// </summary>
    class ResolveGravData {
        public GameObject GO;
        public HashSet<GameObject> StandingOn;
        public ResolveGravData(GameObject a_GO, HashSet<GameObject> a_StandingOn) {
            GO = a_GO;
            StandingOn = a_StandingOn;
        }
    }
    /// <summary>
    /// Moves each unsupported object down one cell and returns true if any object fell this call.
    /// Objects resting on Dynamic objects fall only if none of those ends up supported.
    /// </summary>
    private bool ApplyGravity() {
        List<ResolveGravData> toResolve = new List<ResolveGravData>();
        HashSet<GameObject> notFallers = new HashSet<GameObject>();
        foreach (GameObject obj in m_Falling) {
            HashSet<GameObject> standingOn = new HashSet<GameObject>();
            if (FindSupportingFall(obj, standingOn, m_Positions[obj], IOccupier.GetShape(obj))) {
                notFallers.Add(obj);
            } else {
                toResolve.Add(new ResolveGravData(obj, standingOn));
            }
        }
        bool found = true;
        // Fixed-point pass: any candidate standing on a non-faller becomes one too, repeated until
        // nothing changes. Example: A on B on C, C on a wall: C is a non-faller from the start, B
        // joins in the first pass and A right after, so nothing falls.
        while (found) {
            found = false;
            for (int i = 0; i < toResolve.Count; ++i) {
                ResolveGravData cur = toResolve[i];
                foreach (GameObject g in cur.StandingOn) {
                    if (notFallers.Contains(g)) {
                        notFallers.Add(cur.GO);
                        found = true;
                        toResolve.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }
        }

        // find things that fall to the death
        List<ResolveGravData> FallDeath = new List<ResolveGravData>();
        foreach (ResolveGravData p in toResolve) {
            // Position and shape are read after Fall, so the death check uses the new cells; an
            // object with any cell at Y at or below m_DeathY is sent Kill and left out of the
            // falling set.
            p.GO.GetComponent<DynamicOccupier>().Fall(new Point2DI(0, -1));
            Point2DI pos = m_Positions[p.GO];
            List<Point2DI> shape = IOccupier.GetShape(p.GO);
            foreach (Point2DI s in shape) {
                if((pos + s).Y <= m_DeathY) {
                    FallDeath.Add(p);
                    p.GO.SendMessage("Kill");
                    break;
                }
            }
        }
        toResolve = toResolve.Except(FallDeath).ToList();
        // notify stoppers
        foreach (ResolveGravData cur in m_LastResolve) {
            if (toResolve.Find(x => x.GO == cur.GO) == null) {
                cur.GO.BroadcastMessage("StoppedFalling", SendMessageOptions.DontRequireReceiver);
            }
        }
        m_LastResolve = toResolve;
        // return whether everything has to be resolved i guess
        return !(toResolve.Count == 0);
    }

    /// <summary>
    /// Components whose IsResolved must all be true before gravity and step saving run; filled by
    /// AddGrid, emptied by RemoveGrid.
    /// </summary>
    List<IIsResolved> m_ToResolve = new List<IIsResolved>();
    /// <summary>
    /// False while the board has pending changes; Update turns it back to true once everything has
    /// settled and the step has been handled.
    /// </summary>
    private bool m_CurrentStepResolved = true;

    public bool IsResolved() {
        return m_CurrentStepResolved;
    }


    /// <summary>
    /// Returns false on the first unresolved component and marks the current step unresolved; an
    /// empty list counts as resolved.
    /// </summary>
    private bool TestResolved() {
        foreach (var o in m_ToResolve) {
            if (!o.IsResolved()) {
                m_CurrentStepResolved = false;
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Makes the next Update reload the current step, discarding changes since it was stored.
    /// </summary>
    public void DenyMove() {
        m_Denied = true;
    }

    /// <summary>
    /// Re-registers a_GO with a new shape at its current origin.
    /// </summary>
    public void UpdateShape(GameObject a_GO, List<Point2DI> a_To) {
        Point2DI from = m_Positions[a_GO];
        UpdateMoveShape(a_GO, from, from, a_To);
    }

    /// <summary>
    /// Installs a_Shape on the object and moves it cell by cell, pairing old and new cells by
    /// index. When the shapes differ in length the extra indices have a null from or to; an old
    /// shape of 3 cells and a new one of 4 gives index 3 only an enter, with from null.
    /// </summary>
    private void UpdateMoveShape(GameObject a_Object, Point2DI a_From, Point2DI a_To, List<Point2DI> a_Shape) {
        var oldshape = IOccupier.GetShape(a_Object);
        a_Object.GetComponent<IOccupier>().SetShapeNoUpdate(a_Shape);
        for (int i = 0, end = Math.Max(oldshape.Count, a_Shape.Count); i < end; ++i) {
            Point2DI from = i >= oldshape.Count ? null : a_From + oldshape[i];
            Point2DI to = i >= a_Shape.Count ? null : a_To + a_Shape[i];

            if (from != null) {
                var info = m_Grid[from];
                info.GOs.Remove(a_Object);
                if (info.CellLeft != null) {
                    info.CellLeft.Invoke(from, to, a_Object);
                }
            }
            if (to != null) {
                if (!m_Grid.ContainsKey(to)) {
                    m_Grid.Add(to, new GridEntry());
                }
                var info = m_Grid[to];
                info.GOs.Add(a_Object);
                if (info.CellEntered != null) {
                    info.CellEntered.Invoke(from, to, a_Object);
                }
            }
        }
    }

    /// <summary>
    /// Moves an object with an unchanged shape; callbacks fire inside the loop, so a handler may
    /// see the object in some old and some new cells.
    /// </summary>
    private void UpdateMove(GameObject a_Object, Point2DI a_From, Point2DI a_To) {

        List<Point2DI> posses = IOccupier.GetShape(a_Object);
        for (int i = 0; i < posses.Count; ++i) {
            Point2DI from = a_From + posses[i];
            Point2DI to = a_To + posses[i];

            var info = m_Grid[from];
            info.GOs.Remove(a_Object);
            if (info.CellLeft != null) {
                info.CellLeft.Invoke(from, to, a_Object);
            }

            if (!m_Grid.ContainsKey(to)) {
                m_Grid.Add(to, new GridEntry());
            }
            info = m_Grid[to];
            info.GOs.Add(a_Object);
            if (info.CellEntered != null) {
                info.CellEntered.Invoke(from, to, a_Object);
            }
        }
    }


    /// <summary>
    /// Moves a_Object by a_Direction with a_Shape, pushing what it pushes. Positions of all moved
    /// objects are updated first, then pushed objects' cells and PushedTo, then the mover's cells
    /// and MovedTo. Returns false with nothing changed if the target origin is at or below m_DeathY
    /// or the move is blocked.
    /// </summary>
    public bool TryMoveNewShape(GameObject a_Object, Point2DI a_From, Point2DI a_Direction, List<Point2DI> a_Shape) {
        if ((a_From + a_Direction).Y <= m_DeathY) {
            return false;
        }
        HashSet<GameObject> toMove = MayMoveToCellNewShapeImpl(a_Object, a_From, a_Direction, a_Shape);
        if (toMove.Count == 0) {
            return false;
        }

        foreach (GameObject o in toMove) {
            m_Positions[o] += a_Direction;
        }

        // dont move that which shouldnt be moved
        toMove.Remove(a_Object);
        foreach (GameObject o in toMove) {
            Point2DI to = GetPosition(o);
            Point2DI shouldbe = to - a_Direction; // overwritten by the update :(
            UpdateMove(o, shouldbe, to);
            o.BroadcastMessage("PushedTo", to, SendMessageOptions.DontRequireReceiver);
        }
        UpdateMoveShape(a_Object, a_From, a_From + a_Direction, a_Shape);

        a_Object.BroadcastMessage("MovedTo", a_From + a_Direction, SendMessageOptions.DontRequireReceiver);

        return true;
    }


    /// <summary>
    /// Dry run of a move with the object's current shape; nothing is changed.
    /// </summary>
    public bool MayMoveToCell(GameObject a_Object, Point2DI a_From, Point2DI a_Direction) {
        return !(MayMoveToCellNewShapeImpl(a_Object, a_From, a_Direction, IOccupier.GetShape(a_Object)).Count == 0);
    }

    public bool MayOccupy(GameObject a_Object, Point2DI a_Point) {
        return MayOccupyShape(a_Object, a_Point, IOccupier.GetShape(a_Object));
    }


    // if the cell specified by a_Point would be only occupied by A_Object
    public bool CheckCellOnlyOccupy(GameObject a_Object, Point2DI a_Point) {
        // Any other object with a Static or Dynamic IOccupier makes the cell unavailable;
        // occupants of other types, and cells not in m_Grid, do not.
        if (m_Grid.ContainsKey(a_Point)) {
            foreach (GameObject occ in m_Grid[a_Point].GOs) {
                if (occ == a_Object) { continue; }
                List<Component> comps = new List<Component>(occ.GetComponents<Component>());
                foreach (Component comp in comps) {
                    if (comp is IOccupier) {
                        IOccupier occupier = comp as IOccupier;
                        if (occupier.Type == IOccupier.EType.Static || occupier.Type == IOccupier.EType.Dynamic) {
                            return false;
                        }
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// True only if every cell of a_Shape placed at a_Point passes CheckCellOnlyOccupy; an empty
    /// shape always passes.
    /// </summary>
    public bool MayOccupyShape(GameObject a_Object, Point2DI a_Point, List<Point2DI> a_Shape) {
        foreach (Point2DI shapepoint in a_Shape) {
            Point2DI occupied = a_Point + shapepoint;
            if (!CheckCellOnlyOccupy(a_Object, occupied)) {
                return false;
            }
        }
        return true;
    }


    // returns all objects that should be moved (the given object + all that puntually transitively push groups out
    //  returns empty hashmap if the given object will remain as it is (some object supports it & cant move)
    private HashSet<GameObject> MayMoveToCellNewShapeImpl(GameObject a_Object, Point2DI a_From, Point2DI a_Direction, List<Point2DI> a_Shape) {

        HashSet<GameObject> toMove = new HashSet<GameObject>();

        // these can not be supported by a wall, thus will be removed
        HashSet<GameObject> nonSupUnmove = new HashSet<GameObject>();

        // The mover is in toMove from the start, so FindSupporting adds only the other objects it
        // pushes.
        toMove.Add(a_Object);
        if (FindSupporting(a_Object, a_Object, toMove, a_Direction, a_From, a_Shape)) {
            // we are supported by walls
            return new HashSet<GameObject>();
        }

        // DFS on all pushed objects to move
        nonSupUnmove.Add(a_Object);
        bool resolved = false;
        // Each pass checks one object in toMove not yet checked, testing its current cells one
        // step ahead and possibly adding more pushed objects; the foreach breaks after each check
        // because adding to toMove while enumerating it would throw. Example: a snake pushing
        // block A into block B with an empty cell beyond gives {snake, A, B}.
        while (!resolved) {
            resolved = true;
            foreach (GameObject hit in toMove) {
                if (!nonSupUnmove.Contains(hit)) {
                    if (FindSupporting(a_Object, hit, toMove, a_Direction, m_Positions[hit], IOccupier.GetShape(hit))) {
                        // we are supported by walls
                        return new HashSet<GameObject>();
                    } else {
                        nonSupUnmove.Add(hit);
                        resolved = false;
                        break;
                    }
                }
            }
        }

        // here: toMove contains all objects whose position should be updated
        // proof by scaring feeling

        // we should test whether two Points will not be occupied by the object twice
        // my hash is a good hash
        HashSet<Point2DI> allOccupied = new HashSet<Point2DI>(new Point2DICompare());
        // Target cells use a_Shape and a_From for the mover and current shapes and positions for
        // the others; two objects claiming one cell cancel the whole move.
        foreach (GameObject obj in nonSupUnmove) {
            List<Point2DI> shape = (obj == a_Object) ? a_Shape : IOccupier.GetShape(obj);
            Point2DI pos = ((obj == a_Object) ? a_From : m_Positions[obj]) + a_Direction;
            foreach (Point2DI p in shape) {
                Point2DI newPos = pos + p;
                // the same point was twice
                if (allOccupied.Contains(newPos)) {
                    return new HashSet<GameObject>();
                } else {
                    allOccupied.Add(newPos);
                }
            }
        }

        return toMove;
    }
    /// <summary>
    /// Equality for Point2DI in the overlap set; the hash packs X into the low bits and Y shifted
    /// left 16, e.g. (3, 2) gives 3 | 131072 = 131075.
    /// </summary>
    class Point2DICompare : EqualityComparer<Point2DI> {
        public override bool Equals(Point2DI a_LHS, Point2DI a_RHS) {
            return a_LHS.Equals(a_RHS);
        }

        public override int GetHashCode(Point2DI a_Obj) {
            int mul = a_Obj.X;
            mul |= a_Obj.Y << 16;
            return mul;
        }
    }

    void OnApplicationPause() {
        OnApplicationQuit();
    }

    /// <summary>
    /// Places an object at a_NewPosition without checking occupancy. All cells are updated first
    /// and CellLeft and CellEntered subscribers are called afterwards, all leaves before all
    /// enters, so handlers see the final grid; MovedTo is sent before the grid changes.
    /// </summary>
    public void MoveObjectToCell(GameObject a_Object, Point2DI a_NewPosition) {
        Point2DI from = m_Positions[a_Object];
        var shp = IOccupier.GetShape(a_Object); // dont call it over and over
        m_Positions[a_Object] = a_NewPosition;
        a_Object.BroadcastMessage("MovedTo", a_NewPosition, SendMessageOptions.DontRequireReceiver);
        List<PointPairCell> left = new List<PointPairCell>();
        List<PointPairCell> entered = new List<PointPairCell>();
        for (int i = 0; i < shp.Count; ++i) {
            Point2DI occupied = from + shp[i];
            GridEntry info = m_Grid[occupied];
            info.GOs.Remove(a_Object);
            if (info.CellLeft != null) {
                left.Add(new PointPairCell(occupied, shp[i] + a_NewPosition, info.CellLeft));
            }

            // ugly as hell w/e
            occupied = a_NewPosition + shp[i];
            if (!m_Grid.ContainsKey(occupied)) {
                m_Grid.Add(occupied, new GridEntry());
            }
            info = m_Grid[occupied];
            info.GOs.Add(a_Object);
            if (info.CellEntered != null) {
                entered.Add(new PointPairCell(shp[i] + from, occupied, info.CellEntered));
            }
        }
        foreach (PointPairCell p in left) {
            p.Changed(p.First, p.Second, a_Object);
        }
        foreach (PointPairCell p in entered) {
            p.Changed(p.First, p.Second, a_Object);
        }
    }

    /// <summary>
    /// A deferred cell callback with its from and to cells.
    /// </summary>
    struct PointPairCell {
        public Point2DI First;
        public Point2DI Second;
        public CellChanged Changed;
        public PointPairCell(Point2DI a_First, Point2DI a_Second, CellChanged a_Changed) {
            First = a_First;
            Second = a_Second;
            Changed = a_Changed;
        }
    }

    /// <summary>
    /// The first frame runs Setup; later frames spawn queued food, settle the board and then either
    /// reload, finish the level or store a new step.
    /// </summary>
    void Update() {
        if (!m_Setup) {
            m_Setup = true;
            Setup();
        } else {
            m_CurSpawnDelay -= Time.deltaTime;
            if (m_CurSpawnDelay <= 0 && m_SpawningFood.Count > 0) {
                // Food is spawned from the end of the queue, one every m_FoodSpawnDelay seconds
                // after the initial m_FoodInitDelay.
                m_SpawningFood[m_SpawningFood.Count - 1].gameObject.GetComponentInChildren<FruitLegacyController>().StartSpawn();
                m_SpawningFood.RemoveAt(m_SpawningFood.Count - 1);
                m_CurSpawnDelay = m_FoodSpawnDelay;
            }
            // check resolved
            bool allresolved = false;
            // Gravity is applied only when every IIsResolved component is settled; allresolved
            // needs nothing to have fallen and all components still settled afterwards.
            if (TestResolved()) {
                allresolved = !ApplyGravity() && TestResolved();
            }
            if (m_Denied) {
                // Assigning the current value runs the setter, which rebuilds the board from the
                // stored stream.
                CurrentStep = CurrentStep; // reload current step
                m_Denied = false;
            }
            else if (!m_CurrentStepResolved && allresolved) {
                bool leaveresolution = false;
                if (ResolvedStep != null) {
                    ResolvedStep.Invoke(ref leaveresolution);
                }
                if (leaveresolution) {
                    return;
                }
                m_CurrentStepResolved = true;
                m_LastResolve.Clear();
                bool finished = true;
                // The goals are IGoal components on this grid's own game object; the level is
                // finished only when all report Completed, and with none it counts as finished.
                List<Component> comps = new List<Component>(base.gameObject.GetComponents<Component>());
                foreach (Component c in comps) {
                    if (c is IGoal && !(c as IGoal).Completed()) {
                        finished = false;
                        break;
                    }
                }
                if (finished) {
                    // save scene completed
                    m_Tracking.AtomicEvent("Completed");
                    // The stored level state is raised to JustCompleted only when it compares at
                    // or below CompletedBeforeHint, so higher states are kept.
                    if(SaveStateManager.Instance().GetState(Application.loadedLevelName) <= LevelState.CompletedBeforeHint) {
                        SaveStateManager.Instance().SetState(Application.loadedLevelName, LevelState.JustCompleted);
                        SaveStateManager.Instance().Save();
                    }
                    if (FinnishedLevel != null) {
                        FinnishedLevel.Invoke();
                    }
                } else {
                    // An unfinished settled board is stored as the next undo step if its hash
                    // differs.
                    SaveBoard();
                }
            } else if (!allresolved) { // somethings changed
                // Marks the board unresolved so the branch above runs once it settles.
                m_CurrentStepResolved = false;
            }
        }
    }
}
