// Stands in for Unity's UnityEngine.EventSystems: UIBehaviour, the EventSystem list (current), event data and
// ExecuteEvents sending a handler call to the enabled components of a GameObject. Leaves out input modules,
// raycasting (no pointer is ever over a UI object), selection and the handlers the game does not use.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _eventSystems = new List<EventSystem>();

        // The first enabled event system, as in Unity (destroyed ones are dropped).
        public static EventSystem current
        {
            get
            {
                _eventSystems.RemoveAll(e => e == null);
                return _eventSystems.Count > 0 ? _eventSystems[0] : null;
            }
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _eventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            _eventSystems.Remove(this);
            base.OnDisable();
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<ISubmitHandler> submitHandler
        {
            get { return (handler, data) => handler.OnSubmit(data); }
        }

        // Calls functor on every active and enabled component of target that implements T; true when one did.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            bool handled = false;
            foreach (var component in target.GetComponents<Component>())
            {
                var behaviour = component as Behaviour;
                if (component is T && (behaviour == null || behaviour.enabled))
                {
                    functor((T)(object)component, eventData);
                    handled = true;
                }
            }
            return handled;
        }
    }
}
