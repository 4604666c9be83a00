// Stand-in for the EventSystem's pointer raycast and input module: the host names the UI object under the pointer and
// the pointer handlers reach it the way Unity's standalone input module sends them.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Host
    {
        private static GameObject s_Pressed;

        // The UI object under the pointer (EventSystem.IsPointerOverGameObject and RaycastAll answer it).
        public static GameObject PointerOver { get; private set; }

        internal static RaycastResult RaycastOf(GameObject go)
        {
            if (go == null)
            {
                return new RaycastResult();
            }
            Canvas.DriveRoot(go.transform);
            RectTransform rt = go.transform as RectTransform;
            Vector3 world = rt != null ? rt.TransformPoint(rt.rect.center) : go.transform.position;
            Canvas canvas = go.GetComponentInParent<Canvas>();
            Camera cam = canvas != null ? canvas.eventCamera : null;
            Vector2 screen = RectTransformUtility.WorldToScreenPoint(cam, world);
            float distance = cam != null ? Vector3.Distance(cam.transform.position, world) : 0f;
            return new RaycastResult { gameObject = go, worldPosition = world, screenPosition = screen, distance = distance };
        }

        private static PointerEventData PointerData(GameObject go, PointerEventData.InputButton button)
        {
            RaycastResult hit = RaycastOf(go);
            return new PointerEventData(EventSystem.current) { button = button, position = hit.screenPosition, pointerCurrentRaycast = hit, pointerEnter = PointerOver, pointerPress = s_Pressed };
        }

        private static List<GameObject> Chain(GameObject go)
        {
            List<GameObject> chain = new List<GameObject>();
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                chain.Add(t.gameObject);
            }
            return chain;
        }

        // Moves the pointer onto the object: exit goes to the old object and its parents, enter to the new one and its parents,
        // each up to (not including) the parent they share.
        public static void PointerEnter(GameObject go)
        {
            if (go == PointerOver)
            {
                return;
            }
            List<GameObject> oldChain = Chain(PointerOver), newChain = Chain(go);
            PointerEventData data = PointerData(go, PointerEventData.InputButton.Left);
            foreach (GameObject o in oldChain)
            {
                if (newChain.Contains(o)) break;
                ExecuteEvents.Execute(o, data, ExecuteEvents.pointerExitHandler);
            }
            PointerOver = go;
            data.pointerEnter = go;
            foreach (GameObject o in newChain)
            {
                if (oldChain.Contains(o)) break;
                ExecuteEvents.Execute(o, data, ExecuteEvents.pointerEnterHandler);
            }
        }

        public static void PointerDown(GameObject go, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            PointerOver = go;
            PointerEventData data = PointerData(go, button);
            data.pressPosition = data.position;
            s_Pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            data.pointerPress = s_Pressed;
        }

        // Release over the object: up goes to the pressed handler, then a click if the object's click handler is the pressed one.
        public static void PointerUp(GameObject go, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            PointerOver = go;
            PointerEventData data = PointerData(go, button);
            GameObject pressed = s_Pressed;
            s_Pressed = null;
            if (pressed == null)
            {
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
                return;
            }
            ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
            if (pressed == ExecuteEvents.GetEventHandler<IPointerClickHandler>(go))
            {
                ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerClickHandler);
            }
        }

        // A mouse click on an object already under the pointer: down, up, click.
        public static void Click(GameObject go, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            PointerDown(go, button);
            PointerUp(go, button);
        }

        // An active object with this name under any active Canvas (nearest the canvas first).
        public static GameObject FindUI(string name)
        {
            foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
            {
                Queue<Transform> open = new Queue<Transform>();
                open.Enqueue(canvas.transform);
                while (open.Count > 0)
                {
                    Transform t = open.Dequeue();
                    if (t.name == name && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                    for (int i = 0; i < t.childCount; i++)
                    {
                        open.Enqueue(t.GetChild(i));
                    }
                }
            }
            return null;
        }
    }
}
