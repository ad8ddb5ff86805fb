/*
 * Unity helpers for clearing a transform's children, creating UI GameObjects that stretch over
 * their parent, and joining or splitting slash-separated paths.
 */
using UnityEngine;
using System.Linq;

namespace Utils
{
    public static class Helper
    {
        public static void RemoveChildren(this Transform parent)
        {
            // Destroy is deferred until later in the frame, so childCount and the child indices
            // stay stable during this loop.
            for (int i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                GameObject.Destroy(child.gameObject);
            }
        }

        public static void RemoveChildren(this MonoBehaviour gameObject)
        {
            RemoveChildren(gameObject.transform);
        }

        public static GameObject CreateGameObject(string name)
        {
            // Anchors at 0 and 1 with zero sizeDelta and position make the RectTransform fill its
            // parent.
            var gObj = new GameObject(name, typeof(RectTransform));
            (gObj.transform as RectTransform).anchorMax = Vector2.one;
            (gObj.transform as RectTransform).anchorMin = Vector2.zero;
            (gObj.transform as RectTransform).anchoredPosition = Vector2.zero;
            (gObj.transform as RectTransform).sizeDelta = Vector2.zero;
            return gObj;
        }

        public static T CreateGameObject<T>(string name) where T : MonoBehaviour
        {
            var gameObj = CreateGameObject(name);
            return gameObj.AddComponent<T>();
        }

        public static string Combine(params string[] paths)
        {
            // An empty paths array throws here.
            string combined = paths.First();
            for (int i = 1; i < paths.Length; i++)
            {
                var path = paths[i];
                // A doubled slash left by the join is collapsed. Example: Combine("a/", "b") gives
                // "a//b" and then "a/b".
                combined = string.Format("{0}/{1}", combined, path).Replace("//", "/");
            }
            return combined;
        }
        public static string[] GetFolders(string path)
        {
            // Empty segments are dropped, so "/a//b/" gives ["a", "b"].
            return path.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
