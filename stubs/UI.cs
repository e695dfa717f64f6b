// Stand-in for the Unity engine: the UI components that src/ uses, NavMeshAgent and TMP_Text.
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;

        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public float value;
    }

    /// <summary>
    /// The host clicks it with onClick.Invoke().
    /// </summary>
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.AI
{
    /// <summary>
    /// Walks straight toward its destination at its speed each frame; there is no mesh.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3? destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        void Update()
        {
            if (destination is Vector3 target)
            {
                Vector3 toGo = target - transform.position;
                float step = speed * Time.deltaTime;
                transform.position = toGo.magnitude <= step ? target : transform.position + toGo.normalized * step;
            }
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text;
    }
}
