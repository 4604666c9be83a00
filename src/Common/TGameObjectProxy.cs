/*
 * Carries no logic: gameObjectReal is a public serialized reference set per object.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
    // 碰撞体代理：射线击中代理时，指向真正承载交互组件的对象
    public class TGameObjectProxy : MonoBehaviour
    {
        public GameObject gameObjectReal;
    }
}
