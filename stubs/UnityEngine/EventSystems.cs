// A plain stand-in of the Unity engine's pointer events (UnityEngine.EventSystems): the host calls the handlers.
namespace UnityEngine.EventSystems {

	public interface IPointerDownHandler {

		void OnPointerDown(PointerEventData eventData);
	}

	public interface IDragHandler {

		void OnDrag(PointerEventData eventData);
	}

	public class PointerEventData {

		public Vector2 position;
	}
}
