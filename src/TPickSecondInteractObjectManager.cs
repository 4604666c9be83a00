/*
 * Turns a stick direction into the next selected index among the sibling
 * TSecondInteractObjectManager's objects, using a navigation graph set up in the Inspector. Awake
 * checks that there is one SecondInteractObjectKeyEntity per object, then converts each entity,
 * and the separate bagSlot entry, into a Vertex of index lists. PickIndex and PickBagIndex go
 * through SwitchAction, which picks the dominant axis and calls one direction method. Each
 * direction method returns the first active neighbour, or else walks along first links for up to
 * m_FindDepth steps. It gives -1 when nothing is found and -2 at an unset link. With needRecord
 * on, a move reorders the target's opposite-direction list so it points back.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Game.Common.GameLogic;
using System.Text;
using Assets.Scripts.Common;

[RequireComponent(typeof(TSecondInteractObjectManager))]
public class TPickSecondInteractObjectManager : MonoBehaviour
{
    /// <summary>
    /// Inspector-filled neighbour sets for one object. Each list holds the objects reached by
    /// pushing that direction, and earlier entries are tried first.
    /// </summary>
    [System.Serializable]
    public class SecondInteractObjectKeyEntity
    {
        public List<TSecondInteractObject> UpkeyObjects;           // Up对象
        public List<TSecondInteractObject> RightkeyObjects;          // Right对象
        public List<TSecondInteractObject> DownkeyObjects;        // Down对象
        public List<TSecondInteractObject> LeftkeyObjects;       // Left对象
    }

    /// <summary>
    /// Index form of a key entity. vertexIndex is its position in m_VertexLinkList; it stays
    /// int.MaxValue for the bag vertex. Each list holds indexes into m_SecondInteractObjects, and
    /// int.MaxValue marks an object Object2Index could not find.
    /// </summary>
    public class Vertex
    {
        public Vertex()
        {
            vertexIndex = int.MaxValue;
            upList = new List<int>();
            rightList = new List<int>();
            downList = new List<int>();
            leftList = new List<int>();
        }

        public int vertexIndex { get; set; }
        public List<int> upList { get; private set; }
        public List<int> rightList { get; private set; }
        public List<int> downList { get; private set; }
        public List<int> leftList { get; private set; }
    }

    /// <summary>
    /// When true, a successful move swaps currentSelectIndex to the front of the target's
    /// opposite-direction list, if it is in that list. The reverse move then tries the origin
    /// first.
    /// </summary>
    public bool needRecord = false;
    /// <summary>
    /// Neighbour sets used in place of the current vertex's own when PickBagIndex is called with
    /// isFirstBagItem true.
    /// </summary>
    public SecondInteractObjectKeyEntity bagSlot;
    public List<SecondInteractObjectKeyEntity> SecondInteractObjectList;

    /// <summary>
    /// Assigned in CheckValid from the sibling manager's secondInteractObjects, so the two refer to
    /// the same list. Its order defines every index stored in the vertices.
    /// </summary>
    private List<TSecondInteractObject> m_SecondInteractObjects;
    private List<Vertex> m_VertexLinkList;
    private Vertex m_BagVertex;
    /// <summary>
    /// Maximum number of steps the fallback walk in each direction method takes along first links.
    /// </summary>
    private int m_FindDepth = 10;

    /// <summary>
    /// Result of CheckValid. The link lists and the bag vertex are built only when it is true.
    /// </summary>
    private bool m_Valid = false;

    private void Awake()
    {
        // A disabled component skips validation and graph building entirely.
        if (this.enabled == false)
            return;

        m_Valid = CheckValid();

        if(m_Valid == true)
        {
            // Both builders resolve objects through m_SecondInteractObjects, which CheckValid has
            // just assigned, so they must run after it.
            SetupLinkList();
            SetUpBag();
        }
    }

    // Use this for initialization
    void Start()
    {
        if (this.enabled == false)
            return;

        Debug.Log(m_Valid ? "valid" : "invalid");

        // OnDestroy removes both of these handlers.
        TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_DelayJoystickAxis, DelayJoystickAxisAction);
        TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_SelectSecondObjectChanged, SelectSecondObjectChangedAction);
    }

    void OnDestroy()
    {
        TMonoSingleton<TEventManager>.instance.UnRegisterEventListener(TGameObjEventType.EventType_DelayJoystickAxis, DelayJoystickAxisAction);
        TMonoSingleton<TEventManager>.instance.UnRegisterEventListener(TGameObjEventType.EventType_SelectSecondObjectChanged, SelectSecondObjectChangedAction);
    }

    void DelayJoystickAxisAction(TGameObjEvent eventData)
    {
        DelayJoystickAxisEvent tmpEvent = eventData as DelayJoystickAxisEvent;
        if (tmpEvent != null)
        {
        }
    }

    void SelectSecondObjectChangedAction(TGameObjEvent eventData)
    {
        SelectSecondObjectChangedEvent tmpEvent = eventData as SelectSecondObjectChangedEvent;
        if (tmpEvent != null)
        {
            TSecondInteractObjectManager com = this.GetComponent<TSecondInteractObjectManager>();

            if (com.currentSelectIndex >= 0 
                && com.currentSelectIndex < com.secondInteractObjects.Count)
            {
                string name = com.secondInteractObjects[com.currentSelectIndex].gameObject.name;
            }
           
        }
    }

    /// <summary>
    /// Returns the neighbour index reached from currentSelectIndex. It returns -1 when nothing is
    /// found, the input is zero or the index is out of range, and -2 when the search hits an unset
    /// link.
    /// </summary>
    public int PickIndex(float horizontal, float vertical, int currentSelectIndex)
    {
        int index = SwitchAction(horizontal, vertical, currentSelectIndex);
        return index;
    }

    /// <summary>
    /// Same as PickIndex, but a direct neighbour only counts if it is active and has a Bag or
    /// Exchange hint. isFirstBagItem makes the search start from bagSlot's neighbours;
    /// currentSelectIndex must still be in range.
    /// </summary>
    public int PickBagIndex(float horizontal, float vertical, int currentSelectIndex, bool isFirstBagItem)
    {

        int index = SwitchAction(horizontal, vertical, currentSelectIndex, isFirstBagItem, true);
        return index;
    }

    /// <summary>
    /// The axis with the larger magnitude wins, and a tie goes to horizontal. A zero value on the
    /// winning axis returns -1. Example: (0.3, -0.8) has 0.3 &lt; 0.8 and a negative vertical
    /// value, so DownAction runs; (0.5, 0.5) runs RightAction.
    /// </summary>
    int SwitchAction(float horizontal, float vertical, int currentSelectIndex, bool isFirstBagItem = false, bool isBag = false)
    {
        if (Mathf.Abs(horizontal) < Mathf.Abs(vertical))
        {
            if (vertical > 0.0f)
            {
                return UpAction(currentSelectIndex, isBag, isFirstBagItem);
            }
            else if (vertical < 0.0f)
            {
                return DownAction(currentSelectIndex, isBag, isFirstBagItem);
            }
        }
        else
        {
            if (horizontal > 0.0f)
            {
                return RightAction(currentSelectIndex, isBag, isFirstBagItem);
            }
            else if (horizontal < 0.0f)
            {
                return LeftAction(currentSelectIndex, isBag, isFirstBagItem);
            }
        }

        return -1;
    }
    
    /// <summary>
    /// Swaps item with the list's first entry and returns true. It returns false when item is
    /// absent or already first. The list is changed in place, so the owning Vertex sees the new
    /// order. Example: [4, 7, 2] with item 2 becomes [2, 7, 4].
    /// </summary>
    bool TopItemForList(ref List<int> list, int item)
    {
        if (list.Contains(item) == false)
            return false;

        bool ret = false;

        if (list.Count > 0 && item != list[0])
        { // 头部需要切换
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == item)
                {
                    int tmp = list[i];
                    list[i] = list[0];
                    list[0] = tmp;
                    ret = true;
                    break;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns the index reached by pushing up. The first pass scans upList in order and returns
    /// the first active target, skipping unset links. If none qualifies, the fallback follows first
    /// entries upward through each inactive object's own upList until an active one is chosen.
    /// Reaching an unset link gives -2.
    /// </summary>
    int UpAction(int currentSelectIndex, bool isBag = false, bool isFirstSelected = true)
    {
        int retSelectIndex = -1;

        // This guards indexing into m_VertexLinkList. It is checked even when the bag vertex is
        // used instead.
        if (currentSelectIndex >= 0 && currentSelectIndex < m_VertexLinkList.Count)
        {
            Vertex vertex;
            // bagSlot's neighbours replace the current vertex's only when isFirstSelected is also
            // true.
            if (isBag == true && isFirstSelected == true)
                vertex = m_BagVertex;
            else
                vertex = m_VertexLinkList[currentSelectIndex];

            for (int i = 0; i < vertex.upList.Count; i++)
            {
                if (isBag == true)
                {
                    // In bag mode an unset link ends the whole search with -2 instead of being
                    // skipped.
                    if (vertex.upList[i] == int.MaxValue)
                        return -2; // Invention bag there not exist link

                    InteractHintController hintController = m_SecondInteractObjects[vertex.upList[i]].GetComponent<InteractHintController>();

                    // Only active objects with a Bag or Exchange hint pass; the others are
                    // skipped. If every entry is skipped, the first pass finds nothing and the
                    // search falls through to the fallback walk.
                    if (m_SecondInteractObjects[vertex.upList[i]].isActive
                        && hintController != null
                        && (hintController.hintType == InteractHintType.Bag
                        || hintController.hintType == InteractHintType.Exchange) )
                    {
              
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    if (vertex.upList[i] == int.MaxValue)
                    {
                        continue;
                    }
                }

                if (m_SecondInteractObjects[vertex.upList[i]].isActive)
                {
                    retSelectIndex = vertex.upList[i];

                    // Moves the origin to the front of the target's downList. A later Down press
                    // from the target then tries the origin first in its first pass.
                    if (needRecord == true)
                    {
                        Vertex dirVertex = m_VertexLinkList[retSelectIndex];
                        List<int> dirList = dirVertex.downList;

                        bool reRange = TopItemForList(ref dirList, currentSelectIndex);

                        if (reRange == true)
                        {
                            Debug.Log("re range");
                        }
                    }

                    return retSelectIndex;
                }
            }

            if (retSelectIndex == -1)
            { // 向上查找最近节点
                // The walk applies no hint-type filter, even in bag mode, and an empty list leaves
                // the result at -1. Example: upList [5, 9] with both inactive, and object 5's
                // upList [3] with 3 active. The first pass finds nothing, the walk moves from 5 to
                // 3 and selects 3.
                List<int> parents = vertex.upList;

                for (int i = 0; i < m_FindDepth; i++)
                {
                    if(parents.Count > 0)
                    {
                        int currentIndex = parents[0];
                        if (currentIndex != int.MaxValue)
                        { // 指向节点
                            if (m_SecondInteractObjects[currentIndex].isActive == false)
                            {// 激活状态
                                parents = m_VertexLinkList[currentIndex].upList; // 下一步检测对象
                            }
                            else
                            { // 选中最记录
                                retSelectIndex = currentIndex;

                                if (needRecord == true)
                                {
                                    Vertex dirVertex = m_VertexLinkList[retSelectIndex];
                                    List<int> dirList = dirVertex.downList;

                                    bool reRange = TopItemForList(ref dirList, currentSelectIndex);

                                    if (reRange == true)
                                    {
                                        Debug.Log("re range");
                                    }
                                }
                            }
                        }
                        else
                        { // 累计上不存在节点，检查节点
                            retSelectIndex = -2; // 向上查找时每一层的头
                            break;
                        }
                    }
                }
            }
        }
        return retSelectIndex;
    }

    /// <summary>
    /// Mirror of UpAction that uses downList and records into the target's upList. Its fallback
    /// stops at the first entry that is active or unset.
    /// </summary>
    int DownAction(int currentSelectIndex, bool isBag = false, bool isFirstSelected = true)
    {
        int retSelectIndex = -1;

        if (currentSelectIndex >= 0 && currentSelectIndex < m_VertexLinkList.Count)
        {
            Vertex vertex;
            if (isBag == true && isFirstSelected == true)
                vertex = m_BagVertex;
            else
                vertex = m_VertexLinkList[currentSelectIndex];

            for (int i = 0; i < vertex.downList.Count; i++)
            {
                if (isBag == true)
                {
                    if (vertex.downList[i] == int.MaxValue)
                        return -2; // Invention bag there not exist link

                    InteractHintController hintController = m_SecondInteractObjects[vertex.downList[i]].GetComponent<InteractHintController>();

                    if (m_SecondInteractObjects[vertex.downList[i]].isActive
                        && hintController != null
                        && (hintController.hintType == InteractHintType.Bag
                        || hintController.hintType == InteractHintType.Exchange) )
                    {
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    if (vertex.downList[i] == int.MaxValue)
                        continue;
                }

                if (m_SecondInteractObjects[vertex.downList[i]].isActive)
                {
                    retSelectIndex = vertex.downList[i];

                    if (needRecord == true)
                    {
                        Vertex dirVertex = m_VertexLinkList[retSelectIndex];
                        List<int> dirList = dirVertex.upList;

                        bool reRange = TopItemForList(ref dirList, currentSelectIndex);

                        if (reRange == true)
                        {
                            Debug.Log("re range");
                        }
                    }

                    return retSelectIndex;
                }
            }

            if (retSelectIndex == -1)
            { // 向下查找最近节点
                List<int> parents = vertex.downList;

                for (int i = 0; i < m_FindDepth; i++)
                {
                    if (parents.Count > 0)
                    {
                        int currentIndex = parents[0];
                        if (currentIndex != int.MaxValue)
                        { // 指向节点
                            if (m_SecondInteractObjects[currentIndex].isActive == false)
                            {// 激活状态
                                parents = m_VertexLinkList[currentIndex].downList; // 下一步检测对象
                                // Only an inactive first entry continues the walk. The break below
                                // ends it once a target or an unset link is found.
                                continue;
                            }
                            else
                            { // 选中最记录
                                retSelectIndex = currentIndex;

                                if (needRecord == true)
                                {
                                    Vertex dirVertex = m_VertexLinkList[retSelectIndex];
                                    List<int> dirList = dirVertex.upList;

                                    bool reRange = TopItemForList(ref dirList, currentSelectIndex);

                                    if (reRange == true)
                                    {
                                        Debug.Log("re range");
                                    }
                                }
                            }
                        }
                        else
                        { // 累计上不存在节点，检查节点
                            retSelectIndex = -2; // 向上查找时每一层的头
                        }
                        break;
                    }
                }
            }
        }
        return retSelectIndex;
    }

    /// <summary>
    /// left action
    /// </summary>
    /// <param name="currentSelectIndex"></param>
    /// <param name="isBag"></param>
    /// <param name="isFirstSelected"></param>
    /// <returns></returns>
    int LeftAction(int currentSelectIndex, bool isBag = false, bool isFirstSelected = true)
    {
        // Mirror of UpAction that uses leftList and records into the target's rightList. When the
        // fallback's first entry is inactive, it also scans the rest of that list for an active
        // object before walking on.
        int retSelectIndex = -1;

        if (currentSelectIndex >= 0 && currentSelectIndex < m_VertexLinkList.Count)
        {
            Vertex vertex ;
            if (isBag == true && isFirstSelected == true)
                vertex = m_BagVertex;
            else
                vertex = m_VertexLinkList[currentSelectIndex];

            for (int i = 0; i < vertex.leftList.Count; i++)
            {
                if (isBag == true)
                {
                    if (vertex.leftList[i] == int.MaxValue)
                        return -2; // Invention bag there not exist link

                    InteractHintController hintController = m_SecondInteractObjects[vertex.leftList[i]].GetComponent<InteractHintController>();

                    if (m_SecondInteractObjects[vertex.leftList[i]].isActive
                        && hintController != null
                        && (hintController.hintType == InteractHintType.Bag
                        || hintController.hintType == InteractHintType.Exchange) )
                    {
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    if (vertex.leftList[i] == int.MaxValue)
                    {
                        continue;
                    }
                }

                if (m_SecondInteractObjects[vertex.leftList[i]].isActive)
                {
                    retSelectIndex = vertex.leftList[i];

                    if (needRecord == true)
                    {
                        Vertex dirVertex = m_VertexLinkList[retSelectIndex];
                        List<int> dirList = dirVertex.rightList;

                        bool reRange = TopItemForList(ref dirList, currentSelectIndex);

                        if (reRange == true)
                        {
                            Debug.Log("re range ：" + m_SecondInteractObjects[currentSelectIndex].name);
                        }
                    }

                    return retSelectIndex;
                }
            }

            if (retSelectIndex == -1)
            { // 向左查找最近节点
                List<int> parents = vertex.leftList;

                for (int i = 0; i < m_FindDepth; i++)
                {
                    if (parents.Count > 0)
                    {
                        int currentIndex = parents[0];
                        if (currentIndex != int.MaxValue)
                        { // 指向节点
                            if (m_SecondInteractObjects[currentIndex].isActive == false)
                            {// 激活状态
                                // Looks past the first entry for any active object in the same
                                // list. Entries at or beyond m_SecondInteractObjects.Count, such
                                // as int.MaxValue, are skipped.
                                bool isFind = false;
                                for (int j = 1; j < parents.Count; j++)
                                {
                                    if (parents[j] >= m_SecondInteractObjects.Count)
                                        continue;

                                    currentIndex = parents[j];
                                    if (m_SecondInteractObjects[currentIndex].isActive == true)
                                    {
                                        isFind = true;
                                        break;
                                    }
                                }

                                // If none is active, the walk continues from the leftList of
                                // currentIndex. That is the last in-range entry checked, not the
                                // first. Example: leftList [2, 6] with both inactive continues
                                // from object 6's leftList.
                                if(isFind == false)
                                {
                                    parents = m_VertexLinkList[currentIndex].leftList; // 下一步检测对象
                                    continue;
                                }
                            }

                            {
                                // Reached both when the first entry is active and when the scan
                                // found another active entry. currentIndex holds whichever one it
                                // was.
                                retSelectIndex = currentIndex;

                                if (needRecord == true)
                                {
                                    Vertex dirVertex = m_VertexLinkList[retSelectIndex];
                                    List<int> dirList = dirVertex.rightList;

                                    bool reRange = TopItemForList(ref dirList, currentSelectIndex);

                                    if (reRange == true)
                                    {
                                    }
                                }
                            }
                        }
                        else
                        { // 累计上不存在节点，检查节点
                            retSelectIndex = -2; // 向上查找时每一层的头
                        }
                        break;
                    }
                }
            }
        }

        return retSelectIndex;
    }

    int RightAction(int currentSelectIndex, bool isBag = false, bool isFirstSelected = true)
    {
        // Mirror of DownAction that uses rightList and records into the target's leftList. Its
        // fallback does not scan past the first entry.
        int retSelectIndex = -1;

        if (currentSelectIndex >= 0 && currentSelectIndex < m_VertexLinkList.Count)
        {
            Vertex vertex;
            if (isBag == true && isFirstSelected == true)
                vertex = m_BagVertex;
            else
                vertex = m_VertexLinkList[currentSelectIndex];

            for (int i = 0; i < vertex.rightList.Count; i++)
            {
                if (isBag == true)
                {
                    if (vertex.rightList[i] == int.MaxValue)
                        return -2; // Invention bag there not exist link

                    InteractHintController hintController = m_SecondInteractObjects[vertex.rightList[i]].GetComponent<InteractHintController>();

                    if (m_SecondInteractObjects[vertex.rightList[i]].isActive
                        && hintController != null
                        && (hintController.hintType == InteractHintType.Bag
                        || hintController.hintType == InteractHintType.Exchange) )
                    {
                       
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    if (vertex.rightList[i] == int.MaxValue)
                        continue;
                }

                if (m_SecondInteractObjects[vertex.rightList[i]].isActive)
                {
                    retSelectIndex = vertex.rightList[i];

                    if (needRecord == true)
                    {
                        Vertex dirVertex = m_VertexLinkList[retSelectIndex];
                        List<int> dirList = dirVertex.leftList;

                        bool reRange = TopItemForList(ref dirList, currentSelectIndex);

                        if (reRange == true)
                        {
                            Debug.Log("re range");
                        }
                    }

                    return retSelectIndex;
                }
            }

            if (retSelectIndex == -1)
            { // 向右查找最近节点
                List<int> parents = vertex.rightList;

                for (int i = 0; i < m_FindDepth; i++)
                {
                    if (parents.Count > 0)
                    {
                        int currentIndex = parents[0];
                        if (currentIndex != int.MaxValue)
                        { // 指向节点
                            if (m_SecondInteractObjects[currentIndex].isActive == false)
                            {// 激活状态
                                parents = m_VertexLinkList[currentIndex].rightList; // 下一步检测对象
                                continue;
                            }
                            else
                            { // 选中最记录
                                retSelectIndex = currentIndex;

                                if (needRecord == true)
                                {
                                    Vertex dirVertex = m_VertexLinkList[retSelectIndex];
                                    List<int> dirList = dirVertex.leftList;

                                    bool reRange = TopItemForList(ref dirList, currentSelectIndex);

                                    if (reRange == true)
                                    {
                                        Debug.Log("re range");
                                    }
                                }
                            }
                        }
                        else
                        { // 累计上不存在节点，检查节点
                            retSelectIndex = -2; // 向上查找时每一层的头
                        }
                        break;
                    }
                }
            }
        }

        return retSelectIndex;
    }

    /// <summary>
    /// Passes only when the Inspector list has exactly one entry per object, because vertex j is
    /// built from SecondInteractObjectList[j] and stands for object j. It logs an error and returns
    /// false otherwise.
    /// </summary>
    bool CheckValid()
    {
        TSecondInteractObjectManager com = this.GetComponent<TSecondInteractObjectManager>();
        if (com != null)
        {
            m_SecondInteractObjects = com.secondInteractObjects;

            if (SecondInteractObjectList.Count == m_SecondInteractObjects.Count)
            {
                // 数量相等
                return true;
            }
            else
            {
                Debug.LogError(this.name + "TSecondInteractObjectManager 和 TPickSecondInteractObjectManager 二层对象数量不一致");
            }
        }
        else
        {
            Debug.LogError(this.name + "对象组件TPickSecondInteractObjectManager 需要 TSecondInteractObjectManager");
        }

        return false;
    }

    /// <summary>
    /// Linear search by reference. An object missing from m_SecondInteractObjects maps to
    /// int.MaxValue, which the direction methods treat as an unset link.
    /// </summary>
    int Object2Index(TSecondInteractObject secondInteractObject)
    {
        for (int i = 0; i < m_SecondInteractObjects.Count; i++)
        {
            if (m_SecondInteractObjects[i] == secondInteractObject)
                return i;
        }

        return int.MaxValue;
    }

    /// <summary>
    /// Builds the bag vertex from bagSlot the same way SetupLinkList builds each vertex. Its
    /// vertexIndex stays int.MaxValue, and a null direction list stays empty.
    /// </summary>
    void SetUpBag()
    {
        m_BagVertex = new Vertex();

        if (bagSlot.UpkeyObjects != null)
        {
            for (int i = 0; i < bagSlot.UpkeyObjects.Count; i++)
            {
                m_BagVertex.upList.Add(Object2Index(bagSlot.UpkeyObjects[i]));
            }
        }

        if (bagSlot.DownkeyObjects != null)
        {
            for (int i = 0; i < bagSlot.DownkeyObjects.Count; i++)
            {
                m_BagVertex.downList.Add(Object2Index(bagSlot.DownkeyObjects[i]));
            }
        }

        if (bagSlot.RightkeyObjects != null)
        {
            for (int i = 0; i < bagSlot.RightkeyObjects.Count; i++)
            {
                m_BagVertex.rightList.Add(Object2Index(bagSlot.RightkeyObjects[i]));
            }
        }

        if (bagSlot.LeftkeyObjects != null)
        {
            for (int i = 0; i < bagSlot.LeftkeyObjects.Count; i++)
            {
                m_BagVertex.leftList.Add(Object2Index(bagSlot.LeftkeyObjects[i]));
            }
        }
    }

    /// <summary>
    /// Builds one Vertex per Inspector entry in order, so m_VertexLinkList[j] corresponds to
    /// m_SecondInteractObjects[j]. A null direction list gives an empty index list, and a repeated
    /// object gives a repeated index.
    /// </summary>
    void SetupLinkList()
    {
        m_VertexLinkList = new List<Vertex>(SecondInteractObjectList.Count);

        for (int j = 0; j < SecondInteractObjectList.Count; j++)
        {
            SecondInteractObjectKeyEntity sioke = SecondInteractObjectList[j];

            Vertex v = new Vertex();
            v.vertexIndex = j;
            m_VertexLinkList.Add(v);

            if (sioke.UpkeyObjects != null)
            {
                for (int i = 0; i < sioke.UpkeyObjects.Count; i++)
                {
                    v.upList.Add(Object2Index(sioke.UpkeyObjects[i]));
                }
            }

            if (sioke.DownkeyObjects != null)
            {
                for (int i = 0; i < sioke.DownkeyObjects.Count; i++)
                {
                    v.downList.Add(Object2Index(sioke.DownkeyObjects[i]));
                }
            }

            if (sioke.RightkeyObjects != null)
            {
                for (int i = 0; i < sioke.RightkeyObjects.Count; i++)
                {
                    v.rightList.Add(Object2Index(sioke.RightkeyObjects[i]));
                }
            }

            if (sioke.LeftkeyObjects != null)
            {
                for (int i = 0; i < sioke.LeftkeyObjects.Count; i++)
                {
                    v.leftList.Add(Object2Index(sioke.LeftkeyObjects[i]));
                }
            }
        }

    }

    /// <summary>
    /// Logs each vertex's four neighbour lists as object names joined by '-'. Every link must be
    /// resolved, because each stored index is used directly against m_SecondInteractObjects.
    /// </summary>
    public void DebugLinkList()
    {

        foreach (Vertex v in m_VertexLinkList)
        {
            Debug.Log(v.vertexIndex + "=====================");
 
            StringBuilder sb = new StringBuilder();
            sb.Append("up:[");
            foreach(int i in v.upList)
            {
                sb.Append(m_SecondInteractObjects[i].name);
                sb.Append("-");
            }
            sb.Append("]");
             
            sb.Append("right:[");
            foreach (int i in v.rightList)
            {
                sb.Append(m_SecondInteractObjects[i].name);
                sb.Append("-");
            }
            sb.Append("]");

            sb.Append("down:[");
            foreach (int i in v.downList)
            {
                sb.Append(m_SecondInteractObjects[i].name);
                sb.Append("-");
            }
            sb.Append("]");

            sb.Append("left:[");
            foreach (int i in v.leftList)
            {
                sb.Append(m_SecondInteractObjects[i].name);
                sb.Append("-");
            }
            sb.Append("]");

            Debug.Log(sb);
        }
    }
}
