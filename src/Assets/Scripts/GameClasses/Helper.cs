/*
 * Adds an extension method that returns component T from the first direct child of a GameObject
 * whose tag matches, or null when no child matches.
 */
using UnityEngine;

	public static class Helper
	{
        
        public static T FindComponentInChildWithTag<T>(this GameObject parent, string tag) where T : Component
        {
            Transform t = parent.transform;
            foreach (Transform tr in t)
            {
                if(tr.tag == tag)
                {
                    return tr.GetComponent<T>();
                }
            }

            return null;
        }
	}
