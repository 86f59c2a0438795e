/*
 * Static helpers for a networked 2D-style game: picking random item ids while skipping items
 * already recorded in the Photon room properties, finding enemy hitboxes, players and free floor
 * points with physics queries, building mirrored legacy animation clips, merging block cubes into
 * meshes, formatting numbers, deriving a pausable shared clock and adding outline passes to
 * renderers. GetRandomItem_Active falls back to GetRandomItem, which steps down from rarity 2 to 1
 * to 0 when a pool empties. MirrorAnimationClip depends on TraverseHierarchy for its joint order
 * and binding paths, and caches its left/right joint pairing per GameObject in the static
 * hashtables. NetworkTime01 derives from NetworkTime999, whose pause bookkeeping lives in static
 * fields shared across all callers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace MyFunctions
{

    public class MyFunctions
    {
        /// <summary>
        /// Cache of mirror-joint lists keyed by the animated GameObject, filled once by
        /// MirrorAnimationClip; entries are never removed, so a later rig change on the same object
        /// is not picked up.
        /// </summary>
        public static Hashtable Saved_joints_mirrorJoint = new Hashtable();
        /// <summary>
        /// Parallel cache to Saved_joints_mirrorJoint with the same keys, holding whether each
        /// mirror joint sits on the centre line.
        /// </summary>
        public static Hashtable Saved_joints_IsCenter = new Hashtable();

        /// <summary>
        /// Pause state for NetworkTime999: Pause is the frozen clock value, Elapsed the total
        /// paused time subtracted from PhotonNetwork.time, and Set marks that the freeze value for
        /// the current pause was taken.
        /// </summary>
        public static bool NetworkTimePauseSet = false;
        public static double NetworkTimePause = 0;
        public static double NetworkTimePauseElapsed = 0;

        /// <summary>
        /// Rolling seed: when MainNetwork.Seed is non-empty, each pick reseeds Unity's Random from
        /// this value and then replaces it with a new draw, so clients starting from the same Seed
        /// walk the same sequence of picks.
        /// </summary>
        public static int Seed;

        /// <summary>
        /// Picks from the Items_10 pool, returning its id and leaving _Rarity untouched; if that
        /// pool is exhausted it defers to GetRandomItem with the caller's rarity.
        /// </summary>
        public static int GetRandomItem_Active(ref int _Rarity)
        { 
            if (!MainNetwork.Seed.Trim().Equals("")) 
            { 
                UnityEngine.Random.InitState(Seed); Seed = UnityEngine.Random.Range(0, 99999); 
            }
            
            int Item = -1;

            int index = -1;

            // Rejection loop: it repeats while the pool has entries and either nothing is chosen
            // or the chosen id already has an "ItemSpawned<id>" room property.
            while(ItemList.Items_10.Count > 0 && (index == -1 || PhotonNetwork.room.CustomProperties.ContainsKey("ItemSpawned" + ItemList.Items_10[index].ToString())))
            {
                index = UnityEngine.Random.Range(0, ItemList.Items_10.Count);
                // Spawned ids are removed from the shared pool list permanently, so later calls
                // never draw them again.
                if (PhotonNetwork.room.CustomProperties.ContainsKey("ItemSpawned" + ItemList.Items_10[index].ToString())) { ItemList.Items_10.RemoveAt(index); index = -1; }
                else if (ItemList.Items[ItemList.Items_10[index]].ContainsKey("DropChance"))
                {
                    // DropChance acts as an acceptance probability; for example 0.25 rejects a
                    // draw whenever Random.value exceeds 0.25, roughly three times in four, and
                    // the loop redraws.
                    if (UnityEngine.Random.value > (float)ItemList.Items[ItemList.Items_10[index]]["DropChance"]) { index = -1; Debug.Log("NOPE"); }
                }
            }

            if (ItemList.Items_10.Count > 0) { Item = ItemList.Items_10[index]; }
            
            if (Item >= 0) { return Item; }
            else { return GetRandomItem(ref _Rarity); }

        }

        /// <summary>
        /// Tries the rarity 2 pool, then 1, then 0; when a pool runs empty _Rarity is decremented
        /// through the ref so the next block runs and the caller learns the rarity actually used.
        /// </summary>
        public static int GetRandomItem(ref int _Rarity)
        {

            if (!MainNetwork.Seed.Trim().Equals(""))
            { 
                UnityEngine.Random.InitState(Seed); Seed = UnityEngine.Random.Range(0, 99999); 
            }
            
            int Item = -1;

            int index;

            if (_Rarity == 2)
            {
                index = -1;

                // Same rejection sampling as GetRandomItem_Active: spawned ids are dropped from
                // Items_2 and DropChance failures redraw.
                while(ItemList.Items_2.Count > 0 && (index == -1 || PhotonNetwork.room.CustomProperties.ContainsKey("ItemSpawned" + ItemList.Items_2[index].ToString())))
                {
                    index = UnityEngine.Random.Range(0, ItemList.Items_2.Count);
                    if (PhotonNetwork.room.CustomProperties.ContainsKey("ItemSpawned" + ItemList.Items_2[index].ToString())) { ItemList.Items_2.RemoveAt(index); index = -1; }
                    else if (ItemList.Items[ItemList.Items_2[index]].ContainsKey("DropChance"))
                    {
                        if (UnityEngine.Random.value > (float)ItemList.Items[ItemList.Items_2[index]]["DropChance"]) { index = -1; Debug.Log("NOPE"); }
                    }
                }

                // An exhausted pool lowers the rarity to 1, so the following block handles it in
                // the same call.
                if (ItemList.Items_2.Count == 0) { _Rarity -= 1; }
                else { Item = ItemList.Items_2[index]; }
            }

            if (_Rarity == 1)
            {
                index = -1;

                while (ItemList.Items_1.Count > 0 && (index == -1 || PhotonNetwork.room.CustomProperties.ContainsKey("ItemSpawned" + ItemList.Items_1[index].ToString())))
                {
                    index = UnityEngine.Random.Range(0, ItemList.Items_1.Count);
                    if (PhotonNetwork.room.CustomProperties.ContainsKey("ItemSpawned" + ItemList.Items_1[index].ToString())) { ItemList.Items_1.RemoveAt(index); index = -1; }
                    else if (ItemList.Items[ItemList.Items_1[index]].ContainsKey("DropChance"))
                    {
                        if (UnityEngine.Random.value > (float)ItemList.Items[ItemList.Items_1[index]]["DropChance"]) { index = -1; Debug.Log("NOPE"); }
                    }
                }

                if (ItemList.Items_1.Count == 0) { _Rarity -= 1; }
                else { Item = ItemList.Items_1[index]; }
            }

            // The base pool is not checked against spawned room properties and is never shrunk, so
            // its ids can repeat; only DropChance can reject a draw here.
            if (_Rarity == 0)
            {
                index = -1;

                while(index == -1)
                {
                    index = UnityEngine.Random.Range(0, ItemList.Items_0.Count);
                    if (ItemList.Items[ItemList.Items_0[index]].ContainsKey("DropChance"))
                    {
                        if (UnityEngine.Random.value > (float)ItemList.Items[ItemList.Items_0[index]]["DropChance"]) { index = -1; Debug.Log("NOPE"); }
                    }
                }

                Item = ItemList.Items_0[index];
            }

            return Item;

        }

        /// <summary>
        /// Returns one collider transform on the "EnemyHitBox" layer within range of _pos, either
        /// the nearest or a random one, or null when none qualify.
        /// </summary>
        public static Transform GetEnemyHitboxInRange(Vector3 _pos, float range, bool PickClosest, bool EnemysInSight)
        {
            List<Collider> cols = new List<Collider>(Physics.OverlapSphere(_pos, range, LayerMask.GetMask(new string[] { "EnemyHitBox" })));
            // With EnemysInSight, a collider is dropped when a ray from _pos toward its bounds
            // centre hits something on layer 0 (mask 1) before reaching it; i-- re-checks the
            // element that shifts into the removed slot.
            for(int i = 0; i < cols.Count && EnemysInSight; i++)
            {
                RaycastHit _hit;
                if(Physics.Raycast(_pos, cols[i].bounds.center - _pos, out _hit, Vector3.Distance(_pos, cols[i].bounds.center), 1))
                {
                    cols.RemoveAt(i); i--;
                }
            }

            if(PickClosest)
            {
                Transform tr = null;
                for(int i = 0; i < cols.Count; i++)
                {
                    // The first candidate seeds tr, so the comparison that follows is against
                    // itself and only later, strictly closer colliders replace it.
                    if (tr == null) { tr = cols[i].transform; }
                    if (Vector3.Distance(_pos, cols[i].transform.position) < Vector3.Distance(_pos, tr.position)) { tr = cols[i].transform; }
                }
                return tr;
            }

            if(cols.Count > 0) { return cols[UnityEngine.Random.Range(0, cols.Count)].transform; }
            return null;
        }

        /// <summary>
        /// Linear scan over MainNetwork.PlayersComponents keeping the strictly nearest transform;
        /// returns null when the collection is empty.
        /// </summary>
        public static Transform GetClosestPlayer(Vector3 _pos)
        {
            Transform tr = null;
            foreach (PlayerComponents pc in MainNetwork.PlayersComponents)
            {
                if (tr == null) { tr = pc._Transform; }
                if (Vector3.Distance(_pos, pc._Transform.position) < Vector3.Distance(_pos, tr.position)) { tr = pc._Transform; }
            }
            return tr;
        }

        /// <summary>
        /// Finds flat landing points on the "Default" layer near _pos; the result is empty when a
        /// box sweep finds geometry above _pos.
        /// </summary>
        public static Vector3[] GetNearbyPositions(Vector3 _pos)
        {
            List<Vector3> list = new List<Vector3>();

            // A 0.4 half-extent box is swept 4 units along +Z, starting 1 unit behind _pos, to
            // detect anything overlapping the column through _pos.
            RaycastHit[] _hits = Physics.BoxCastAll(_pos - Vector3.forward, Vector3.one * 0.4f, Vector3.forward, Quaternion.identity, 4, LayerMask.GetMask(new string[] { "Default" }));

            bool CanShift_Y = false;

            foreach (RaycastHit _hit in _hits) { if (_hit.point.y > _pos.y) { CanShift_Y = true; break; } }

            if (!CanShift_Y)
            {
                RaycastHit _hit;
                // The ray origin is lifted to 80% of the free space above, capped at 4 units: a
                // ceiling 2 units up gives a 1.6 lift, open sky gives 3.2.
                if (Physics.Raycast(_pos, Vector3.up, out _hit, 4, LayerMask.GetMask(new string[] { "Default" }))) { _pos += Vector3.up * _hit.distance * 0.8f; }
                else { _pos += Vector3.up * 4 * 0.8f; }

                // Fourteen rays fan downward through the XY plane, starting 12 degrees below +X (i
                // = 1) and stepping 12 degrees clockwise to 168 degrees below +X.
                for (int i = 1; i < 15; i++)
                {
                    // Ray length shrinks for near-horizontal directions: at 12 degrees the x
                    // component is about 0.98, giving 25 * (1 - 0.68), about 7.9 units, while near
                    // straight down at 84 degrees it is about 23.2.
                    if (Physics.Raycast(_pos, Quaternion.Euler(0, 0, -12 * i) * Vector3.right, out _hit, 25 * (1f - Mathf.Abs((Quaternion.Euler(0, 0, -12 * i) * Vector3.right).x * 0.7f)), LayerMask.GetMask(new string[] { "Default", "Lava" })))
                    {
                        // Hits on layer 10 are discarded, and only surfaces whose normal exactly
                        // equals Vector3.up count as landing points.
                        if (_hit.transform.gameObject.layer != 10 && _hit.normal == Vector3.up) { list.Add(_hit.point); }
                    }
                }
            }

            return list.ToArray();
        }
      
        /// <summary>
        /// Builds a new legacy clip that plays _AnimationClip left-right mirrored across the X axis
        /// of RootJoint, by sampling the source clip on the live rig and recording each joint's
        /// mirror partner.
        /// </summary>
        public static AnimationClip MirrorAnimationClip(Animation _Animation, Transform RootJoint, AnimationClip _AnimationClip)
        {
            List<Transform> joints = new List<Transform>();
            List<Transform> joints_mirrorJoint = new List<Transform>();
            List<bool> joints_IsCenter = new List<bool>();
            List<string> joints_path = new List<string>();
            List<Hashtable> keyframes = new List<Hashtable>();

            // Collects joints and their binding paths in depth-first order; index f in joints,
            // joints_path, the mirror lists and keyframes all refer to the same joint.
            TraverseHierarchy(RootJoint, string.Empty, joints, joints_path);

            Quaternion saveRot = _Animation.transform.rotation;
            // World rotation is zeroed while sampling so the mirror-partner search compares
            // positions in an unrotated frame; it is restored at the end.
            _Animation.transform.rotation = Quaternion.identity;

            _Animation.Stop();
            // Sampling the default clip at time 0 poses the rig in its rest frame before partners
            // are matched by position.
            _Animation.Rewind(_Animation.clip.name);
            _Animation.Play(_Animation.clip.name);
            _Animation[_Animation.clip.name].time = 0;
            _Animation.Sample();
            _Animation.Stop();

            if (Saved_joints_mirrorJoint.Contains(_Animation.gameObject))
            {
                joints_mirrorJoint = (List<Transform>)Saved_joints_mirrorJoint[_Animation.gameObject];
                joints_IsCenter = (List<bool>)Saved_joints_IsCenter[_Animation.gameObject];
            }
            else
            {
                Transform[] tra_joints = RootJoint.GetComponentsInChildren<Transform>();

                foreach (Transform joint in joints)
                {
                    Transform tra_goal = null;

                    // Mirrored offset from the root with X negated and Z discarded; only the X/Y
                    // plane is used for matching.
                    Vector2 joint_mirrored_pos = Vector3.Scale(joint.position - RootJoint.position, new Vector3(-1, 1, 0));

                    foreach (Transform tra_joint in tra_joints)
                    {
                        if (tra_joint.gameObject.name.Contains("joint") || tra_joint.gameObject.name.Contains("Pivot"))
                        {
                            // The first named joint whose root offset lies within 0.1 of the
                            // mirrored position becomes the partner; a joint without one maps to
                            // itself.
                            if (joint != tra_joint && Vector2.Distance(joint_mirrored_pos, tra_joint.position - RootJoint.position) < 0.1f)
                            {
                                tra_goal = tra_joint;
                                break;
                            }
                        }
                    }

                    if(tra_goal == null) { tra_goal = joint; }

                    joints_mirrorJoint.Add(tra_goal);
                    // A partner within 0.1 of its parent on local X is treated as a centre joint,
                    // whose X position is still negated when keyed.
                    joints_IsCenter.Add(Mathf.Abs(tra_goal.localPosition.x) <= 0.1f);
                }

                Saved_joints_mirrorJoint.Add(_Animation.gameObject, joints_mirrorJoint);
                Saved_joints_IsCenter.Add(_Animation.gameObject, joints_IsCenter);
            }

            List<float> Angle = new List<float>();
            List<Vector3> Axis = new List<Vector3>();
            _Animation.Play(_AnimationClip.name);
            // Samples every 0.05 seconds, so a 1 second clip yields about 20 keys per curve, with
            // times accumulated in float steps.
            for (float i = 0; i < _AnimationClip.length; i += 0.05f)
            {
                _Animation[_AnimationClip.name].time = i;
                _Animation.Sample();

                for (int f = 0; f < joints.Count; f++)
                {
                    // The ten curve lists for joint f are created on the first sample time, when
                    // keyframes has fewer than f + 1 entries.
                    if(f >= keyframes.Count)
                    {
                        keyframes.Add(new Hashtable());
                        int KeyFrameStart = keyframes.Count;

                        Angle.Add(0);
                        Axis.Add(Vector3.zero);
                        keyframes[KeyFrameStart - 1].Add("m_LocalPosition.x", new List<Keyframe>());
                        keyframes[KeyFrameStart - 1].Add("m_LocalPosition.y", new List<Keyframe>());
                        keyframes[KeyFrameStart - 1].Add("m_LocalPosition.z", new List<Keyframe>());
                        keyframes[KeyFrameStart - 1].Add("m_LocalScale.x", new List<Keyframe>());
                        keyframes[KeyFrameStart - 1].Add("m_LocalScale.y", new List<Keyframe>());
                        keyframes[KeyFrameStart - 1].Add("m_LocalScale.z", new List<Keyframe>());
                        keyframes[KeyFrameStart - 1].Add("m_LocalRotation.x", new List<Keyframe>());
                        keyframes[KeyFrameStart - 1].Add("m_LocalRotation.y", new List<Keyframe>());
                        keyframes[KeyFrameStart - 1].Add("m_LocalRotation.z", new List<Keyframe>());
                        keyframes[KeyFrameStart - 1].Add("m_LocalRotation.w", new List<Keyframe>());
                    }

                    if (joints_mirrorJoint[f] != null)
                    {
                        // X is negated for swapped partners and centre joints; an off-centre joint
                        // left without a partner keeps its own X unchanged.
                        if (joints_mirrorJoint[f] != joints[f] || joints_IsCenter[f])
                        {
                            ((List<Keyframe>)keyframes[f]["m_LocalPosition.x"]).Add(
                                new Keyframe(i, joints_mirrorJoint[f].transform.localPosition.x * -1)
                           );
                        }
                        else
                        {
                            ((List<Keyframe>)keyframes[f]["m_LocalPosition.x"]).Add(
                                new Keyframe(i, joints_mirrorJoint[f].transform.localPosition.x)
                           );
                        }

                        ((List<Keyframe>)keyframes[f]["m_LocalPosition.y"]).Add(
                            new Keyframe(i, joints_mirrorJoint[f].transform.localPosition.y)
                        );

                        ((List<Keyframe>)keyframes[f]["m_LocalPosition.z"]).Add(
                            new Keyframe(i, joints_mirrorJoint[f].transform.localPosition.z)
                        );

                        ((List<Keyframe>)keyframes[f]["m_LocalScale.x"]).Add(
                            new Keyframe(i, joints_mirrorJoint[f].transform.localScale.x)
                        );

                        ((List<Keyframe>)keyframes[f]["m_LocalScale.y"]).Add(
                            new Keyframe(i, joints_mirrorJoint[f].transform.localScale.y)
                        );

                        ((List<Keyframe>)keyframes[f]["m_LocalScale.z"]).Add(
                            new Keyframe(i, joints_mirrorJoint[f].transform.localScale.z)
                        );

                        // Only the Z twist is kept: the angle between the partner's local up and
                        // +Y, with its sign flipped, so a partner tilted 30 degrees
                        // counter-clockwise is stored as a 30 degree clockwise rotation; X and Y
                        // rotation are discarded.
                        Vector3 from = joints_mirrorJoint[f].localRotation * Vector3.up;
                        Vector3 to = Quaternion.Euler(0, 0, 0) * Vector3.up;
                        float angle = Vector3.Angle(from, to);
                        if (Vector3.Cross(to, from).z >= 0) { angle *= -1; }
                        Quaternion RotToStore = Quaternion.Euler(0, 0, angle);

                        ((List<Keyframe>)keyframes[f]["m_LocalRotation.x"]).Add(
                            new Keyframe(i, RotToStore.x)
                        );

                        ((List<Keyframe>)keyframes[f]["m_LocalRotation.y"]).Add(
                            new Keyframe(i, RotToStore.y)
                        );

                        ((List<Keyframe>)keyframes[f]["m_LocalRotation.z"]).Add(
                            new Keyframe(i, RotToStore.z)
                        );

                        ((List<Keyframe>)keyframes[f]["m_LocalRotation.w"]).Add(
                            new Keyframe(i, RotToStore.w)
                        );
                    }
                }
            }
             
            // Curves bind by the paths from TraverseHierarchy with Transform property names;
            // legacy is set so the clip can be played through the Animation component.
            AnimationClip mirrored_clip = new AnimationClip();

            mirrored_clip.wrapMode = _Animation[_AnimationClip.name].wrapMode;
            mirrored_clip.legacy = true;
            for (int f = 0; f < joints.Count; f++)
            {
                mirrored_clip.SetCurve(joints_path[f], typeof(Transform), "m_LocalPosition.x", new AnimationCurve(((List<Keyframe>)keyframes[f]["m_LocalPosition.x"]).ToArray()));               
                mirrored_clip.SetCurve(joints_path[f], typeof(Transform), "m_LocalPosition.y", new AnimationCurve(((List<Keyframe>)keyframes[f]["m_LocalPosition.y"]).ToArray()));
                mirrored_clip.SetCurve(joints_path[f], typeof(Transform), "m_LocalPosition.z", new AnimationCurve(((List<Keyframe>)keyframes[f]["m_LocalPosition.z"]).ToArray()));

                mirrored_clip.SetCurve(joints_path[f], typeof(Transform), "m_LocalScale.x", new AnimationCurve(((List<Keyframe>)keyframes[f]["m_LocalScale.x"]).ToArray()));
                mirrored_clip.SetCurve(joints_path[f], typeof(Transform), "m_LocalScale.y", new AnimationCurve(((List<Keyframe>)keyframes[f]["m_LocalScale.y"]).ToArray()));
                mirrored_clip.SetCurve(joints_path[f], typeof(Transform), "m_LocalScale.z", new AnimationCurve(((List<Keyframe>)keyframes[f]["m_LocalScale.z"]).ToArray()));

                mirrored_clip.SetCurve(joints_path[f], typeof(Transform), "m_LocalRotation.x", new AnimationCurve(((List<Keyframe>)keyframes[f]["m_LocalRotation.x"]).ToArray()));
                mirrored_clip.SetCurve(joints_path[f], typeof(Transform), "m_LocalRotation.y", new AnimationCurve(((List<Keyframe>)keyframes[f]["m_LocalRotation.y"]).ToArray()));
                mirrored_clip.SetCurve(joints_path[f], typeof(Transform), "m_LocalRotation.z", new AnimationCurve(((List<Keyframe>)keyframes[f]["m_LocalRotation.z"]).ToArray()));
                mirrored_clip.SetCurve(joints_path[f], typeof(Transform), "m_LocalRotation.w", new AnimationCurve(((List<Keyframe>)keyframes[f]["m_LocalRotation.w"]).ToArray()));
            }

            // Restores the saved world rotation and resumes the component's default clip, since
            // sampling left the rig posed at the source clip's last sampled time.
            _Animation.transform.rotation = saveRot;
            _Animation.Play(_Animation.clip.name);

            return mirrored_clip;
        }

        /// <summary>
        /// Depth-first walk adding root and every descendant whose name contains "joint" or
        /// "Pivot"; the very first node visited is always added because joints is still empty.
        /// </summary>
        public static void TraverseHierarchy(Transform root, string path, List<Transform> joints, List<string> joints_path)
        {
            if (root.gameObject.name.Contains("joint") || root.gameObject.name.Contains("Pivot") || joints.Count == 0)
            {
                if (!joints.Contains(root))
                {
                    joints.Add(root);

                    // Paths are built only from collected transforms: a non-matching node passes
                    // its parent's path to its children unchanged, and the first path is just the
                    // root's own name.
                    if (path == string.Empty)
                    {
                        path = root.gameObject.name;
                    }
                    else
                    {
                        path = path + "/" + root.gameObject.name;
                    }

                    joints_path.Add(path);
                }
            }

            foreach (Transform child in root)
            {
                TraverseHierarchy(child, path, joints, joints_path);
            }
        }

        /// <summary>
        /// Builds meshes from copies of the "defaultCube" resource mesh, one cube per block of type
        /// _type placed at the block's XY position; with DoSplit the blocks are grouped into grid
        /// cells and each cell becomes its own mesh.
        /// </summary>
        public static Mesh[] GenMesh(List<Block> _Blocks, int _type, bool DoSplit)
        {
            Mesh cubeMesh = ((GameObject)Resources.Load("defaultCube")).GetComponent<MeshFilter>().sharedMesh;
            Vector3[] cubeVerts = cubeMesh.vertices;
            Vector3[] cubeNormals = cubeMesh.normals;

            Vector2[] cubeUv = cubeMesh.uv;
            int[] cubeTriangles = cubeMesh.triangles;

            List<Vector3> VertsMerged = new List<Vector3>();
            List<Vector3> NormalsMerged = new List<Vector3>();
            List<Vector2> UVsMerged = new List<Vector2>();
            List<int> TrianglesMerged = new List<int>();

            int MoveIndexTriangle = 0;

            List<List<Vector2>> BlockSplit = new List<List<Vector2>>();
            int SplitIndex = 0;


            Hashtable Grid = new Hashtable();

            // A cell spans 50 world units, since positions are doubled then divided by 100: a
            // block at (73, 10) maps to cell (floor(1.46), floor(0.2)) = (1, 0).
            int GridSize = 100; Vector2 pos = Vector2.zero;

            int ListCount = _Blocks.Count;
            for (int i = 0; i < ListCount; i++)
            {
                if (DoSplit)
                {
                    if (_Blocks[i].type == _type)
                    {
                        //position remains the same through all verts
                        pos.x = Mathf.Floor((_Blocks[i].pos.x * 2) / GridSize);
                        pos.y = Mathf.Floor((_Blocks[i].pos.y * 2) / GridSize);

                        if (Grid.ContainsKey(pos))
                        {
                            // Grid maps a cell coordinate to its index in BlockSplit, so blocks in
                            // the same cell land in the same list whatever order they arrive in.
                            SplitIndex = (int)Grid[pos];
                        }
                        else
                        {
                            BlockSplit.Add(new List<Vector2>());
                            Grid.Add(pos, BlockSplit.Count - 1);
                            SplitIndex = BlockSplit.Count - 1;
                        }
                        BlockSplit[SplitIndex].Add(_Blocks[i].pos);
                    }
                }
                else
                {
                    // Without splitting, every matching block goes into one list at index 0, which
                    // is created when _Blocks has any entries even if none match, giving a single
                    // empty mesh; with no blocks at all the result is an empty array.
                    if (BlockSplit.Count == 0) { BlockSplit.Add(new List<Vector2>()); }
                    if(_Blocks[i].type == _type) { BlockSplit[SplitIndex].Add(_Blocks[i].pos); }
                }
            }

            Mesh[] TotalMeshes = new Mesh[BlockSplit.Count];
            int BigListCount = BlockSplit.Count;

            for (int j = 0; j < BigListCount; j++)
            {
                int ListCountS = BlockSplit[j].Count;
                for (int i = 0; i < ListCountS; i++)
                {
                    for (int x = 0; x < cubeTriangles.Length; x++)
                    {
                        // Cube triangle indices are offset by the number of vertices already added
                        // to this mesh, so each cube addresses its own vertex copies.
                        TrianglesMerged.Add(cubeTriangles[x] + MoveIndexTriangle);
                    }

                    MoveIndexTriangle += cubeVerts.Length;

                    for (int x = 0; x < cubeVerts.Length; x++)
                    {
                        VertsMerged.Add(cubeVerts[x] + new Vector3(BlockSplit[j][i].x, BlockSplit[j][i].y,0));
                        NormalsMerged.Add(cubeNormals[x]);
                        // UVs are shifted by the block position, so a texture that repeats per
                        // unit stays continuous across neighbouring blocks.
                        UVsMerged.Add(cubeUv[x] + BlockSplit[j][i]);
                    }
                }

                TotalMeshes[j] = new Mesh();

                TotalMeshes[j].SetVertices(VertsMerged);

                TotalMeshes[j].SetNormals(NormalsMerged);

                TotalMeshes[j].SetUVs(0, UVsMerged);

                TotalMeshes[j].SetTriangles(TrianglesMerged, 0);

                // The merge buffers and index offset are reset so each cell's mesh starts from
                // vertex 0.
                VertsMerged.Clear();
                NormalsMerged.Clear();
                UVsMerged.Clear();
                TrianglesMerged.Clear();
                MoveIndexTriangle = 0;

            }

            return TotalMeshes;
        }

        /// <summary>
        /// Rounds to one decimal and always shows a decimal part: 2.96 rounds to 30 tenths and
        /// becomes "3.0", while 1.24 becomes "1.2".
        /// </summary>
        public static string FormNumber(float number)
        {
            string _string = string.Empty;

            _string = (Mathf.Round(number * 10) / 10).ToString();

            if (Mathf.Round(number * 10) % 10 == 0) { _string += ".0"; }

            return _string;
        }

        /// <summary>
        /// Fractional part of the scaled clock, in [0, 1); at clock 3.2 and Scale 0.5 this gives
        /// 1.6, which becomes 0.6.
        /// </summary>
        public static float NetworkTime01(float Scale)
        {
            return Mathf.Repeat(NetworkTime999() * Scale, 1);
        }

        /// <summary>
        /// Returns the shared Photon time minus all paused time, wrapped into [0, 1000) so it stays
        /// small enough for float precision.
        /// </summary>
        public static float NetworkTime999()
        {

            if (MainNetwork.GamePaused)
            {
                if(!NetworkTimePauseSet)
                {
                    // all peers have a different value...
                    //imdictly stops all objects so its no longer synched
                    NetworkTimePause = PhotonNetwork.time - NetworkTimePauseElapsed;
                    NetworkTimePauseSet = true;
                }
                NetworkTimePauseElapsed = PhotonNetwork.time - NetworkTimePause;
                int _time = (int)NetworkTimePause;
                return (float)(NetworkTimePause - Mathf.Floor((float)_time / 1000f) * 1000f);
            }
            else { NetworkTimePauseSet = false; }

            // Whole seconds of the adjusted clock pick the thousand-second block to subtract, e.g.
            // 2345.6 becomes 345.6.
            int index = (int)(PhotonNetwork.time - NetworkTimePauseElapsed);

            return (float)(PhotonNetwork.time - NetworkTimePauseElapsed - Mathf.Floor((float)index / 1000f) * 1000f);
            
        }

        /// <summary>
        /// Adds an outline and then sets its Z value on the last shared material, which is the
        /// outline material just appended.
        /// </summary>
        public static void AddOutlines(Renderer _Renderer, Color _Color, float _Z)
        {
            AddOutlines(_Renderer, _Color);
            _Renderer.sharedMaterials[_Renderer.sharedMaterials.Length - 1].SetFloat("_ASEOutlineZ", _Z);
        }

        /// <summary>
        /// Clones the mesh and appends one extra submesh holding every triangle of the existing
        /// submeshes, then appends an outline material, so submesh and material counts stay paired
        /// and the outline draws over the whole mesh.
        /// </summary>
        public static void AddOutlines(Renderer _Renderer, Color _Color)
        {
            Mesh mesh;
            if (_Renderer.GetComponent<SkinnedMeshRenderer>() != null)
            {
                // The shared mesh is instanced before editing so other renderers using the same
                // asset are unaffected; a renderer without a SkinnedMeshRenderer must have a
                // MeshFilter.
                mesh = GameObject.Instantiate<Mesh>(_Renderer.GetComponent<SkinnedMeshRenderer>().sharedMesh);
            }
            else
            {
                mesh = GameObject.Instantiate<Mesh>(_Renderer.GetComponent<MeshFilter>().sharedMesh);
            }

            List<int> triangles = new List<int>();
            for (int i = 0; i < mesh.subMeshCount; i++)
            {
                triangles.AddRange(new List<int>(mesh.GetTriangles(i)));
            }

            mesh.subMeshCount += 1;
            mesh.SetTriangles(triangles.ToArray(), mesh.subMeshCount - 1);

            if (_Renderer.GetComponent<SkinnedMeshRenderer>() != null)
            {
                _Renderer.GetComponent<SkinnedMeshRenderer>().sharedMesh = mesh;
            }
            else
            {
                _Renderer.GetComponent<MeshFilter>().sharedMesh = mesh;
            }

            List<Material> materials = new List<Material>(_Renderer.sharedMaterials);
            Material mat = GameObject.Instantiate<Material>(Resources.Load<Material>("Materials/Outline"));
            // Colour multiplication scales all four channels, so white (1, 1, 1, 1) becomes 0.35
            // on each channel, alpha included.
            mat.SetColor("_ASEOutlineColor", _Color * 0.35f);
            materials.Add(mat);
            _Renderer.sharedMaterials = materials.ToArray();
        }        
    }
}
