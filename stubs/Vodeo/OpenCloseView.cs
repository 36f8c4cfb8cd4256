// Stand-in for the maker's Vodeo menu base (OpenCloseView, IOpenCloseController): a view that opens by
// activating its object and closes by deactivating it at the end of a short transition (unscaled time); isOpen
// turns false as soon as Close starts; repeated or overlapping calls are safe (the last call wins).
using System.Threading.Tasks;
using UnityEngine;

namespace Vodeo
{
    public interface IOpenCloseController
    {
        bool isOpen { get; }
        Task Open();
        Task Close();
    }

    public class OpenCloseView : MonoBehaviour
    {
        // Seconds (unscaled) an open or close takes.
        public float transitionTime = 0.15f;

        public bool isOpen { get; private set; }
        public bool isOpening { get; private set; }

        int version;
        Task opening;
        Task closing;

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        // Called at the start of Close.
        public virtual void OnCloseStart()
        {
        }

        public Task Open()
        {
            if (isOpen)
            {
                return Task.CompletedTask;
            }
            if (isOpening)
            {
                return opening;
            }
            closing = null;
            isOpening = true;
            gameObject.SetActive(true);
            opening = OpenAsync(++version);
            return opening;
        }

        async Task OpenAsync(int v)
        {
            await Transition(v);
            if (v == version && this != null)
            {
                isOpening = false;
                isOpen = true;
            }
        }

        public Task Close()
        {
            isOpen = false;
            isOpening = false;
            if (closing != null)
            {
                return closing;
            }
            if (!gameObject.activeSelf)
            {
                return Task.CompletedTask;
            }
            OnCloseStart();
            closing = CloseAsync(++version);
            return closing;
        }

        async Task CloseAsync(int v)
        {
            await Transition(v);
            if (v == version && this != null)
            {
                closing = null;
                gameObject.SetActive(false);
            }
        }

        Task Transition(int v)
        {
            float end = Time.unscaledTime + transitionTime;
            return AsyncUtils.WaitUntil(() => v != version || Time.unscaledTime >= end);
        }
    }
}
