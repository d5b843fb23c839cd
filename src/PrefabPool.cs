/*
 * Hands out instances of one prefab, parented under this object. Spawn reuses a despawned
 * (inactive) instance when there is one and only instantiates otherwise; each spawned instance is
 * activated and moved to the end of the children, so the active children follow spawn order.
 * DespawnAll deactivates every instance so the next Spawn calls reuse them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Galnefen
{
    public class PrefabPool : MonoBehaviour
    {
        public GameObject prefab;

        // Only instances made by this pool are reused or despawned, never other children.
        private List<GameObject> instances = new List<GameObject>();

        /// <summary>
        /// A reused instance keeps whatever state it had when despawned; callers overwrite what
        /// they need (label, onConfirm, isOn) after spawning.
        /// </summary>
        public T Spawn<T>() where T : Component
        {
            GameObject instance = instances.Find(i => !i.activeSelf);

            if (instance == null)
            {
                instance = Instantiate(prefab, transform);
                instances.Add(instance);
            }

            instance.SetActive(true);
            instance.transform.SetAsLastSibling();
            return instance.GetComponent<T>();
        }

        public void DespawnAll()
        {
            foreach (GameObject instance in instances)
                instance.SetActive(false);
        }
    }
}
