// Stand-in for the maker's Vodeo menus (MainMenuView/MainMenuController, AlertMenuView/AlertMenuController,
// VodeoToolbox with its pause menu): the main menu's start button loads startSceneName; an alert shows a header
// and a body until its confirm button is clicked; the toolbox's pause menu stops game time until "Resume".
using System;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Vodeo
{
    public class MainMenuView : MonoBehaviour
    {
        public Action onClickStart;

        public ToggleButton startButton;

        protected virtual void OnEnable()
        {
            startButton.onConfirm += OnClickStart;
        }

        protected virtual void OnDisable()
        {
            startButton.onConfirm -= OnClickStart;
        }

        void OnClickStart()
        {
            onClickStart?.Invoke();
        }
    }

    public class MainMenuController : MonoBehaviour
    {
        public MainMenuView view;

        public string startSceneName;

        public virtual void OnEnable()
        {
            view.onClickStart += OnClickStart;
        }

        public virtual void OnDisable()
        {
            view.onClickStart -= OnClickStart;
        }

        public void OnClickStart()
        {
            SceneManager.LoadScene(startSceneName);
        }
    }

    public class AlertMenuView : OpenCloseView
    {
        public Action onConfirm;

        public TMP_Text headerText;
        public TMP_Text bodyText;
        public ToggleButton confirmButton;

        protected override void OnEnable()
        {
            base.OnEnable();
            confirmButton.onConfirm += OnClickConfirm;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            confirmButton.onConfirm -= OnClickConfirm;
        }

        public void Show(string header, string body)
        {
            headerText.text = header;
            bodyText.text = body;
        }

        void OnClickConfirm()
        {
            onConfirm?.Invoke();
        }
    }

    // The toolbox of shared menus; it lives outside the scenes.
    public class VodeoToolbox
    {
        static VodeoToolbox instance;

        public static VodeoToolbox I => instance ?? (instance = new VodeoToolbox());

        PauseMenu pauseMenu;

        // The pause menu, built on first use: PauseMenu (canvas) with Title ("Paused") and ResumeButton/Label
        // ("Resume"); hidden until ResolvePause(true).
        public Task<PauseMenu> GetPauseMenu()
        {
            if (pauseMenu == null)
            {
                var root = new GameObject("PauseMenu", typeof(RectTransform));
                root.AddComponent<Canvas>();
                NewText("Title", root.transform, "Paused");
                var button = new GameObject("ResumeButton", typeof(RectTransform));
                button.transform.SetParent(root.transform, false);
                NewText("Label", button.transform, "Resume");
                UnityEngine.Object.DontDestroyOnLoad(root);
                root.SetActive(false);
                pauseMenu = root.AddComponent<PauseMenu>();
                pauseMenu.resumeButton = button.AddComponent<ToggleButton>();
            }
            return Task.FromResult(pauseMenu);
        }

        internal static TMP_Text NewText(string name, Transform parent, string text)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            var t = go.AddComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }
    }

    public class PauseMenu : MonoBehaviour
    {
        public ToggleButton resumeButton;

        bool isPaused;

        float resumeTimeScale = 1f;
        TaskCompletionSource<bool> resumed;

        // true: shows the menu and stops game time until the player resumes; false: resumes.
        public async Task ResolvePause(bool pause)
        {
            if (!pause)
            {
                Resume();
                return;
            }
            if (!isPaused)
            {
                isPaused = true;
                resumeTimeScale = Time.timeScale;
                Time.timeScale = 0f;
                resumed = new TaskCompletionSource<bool>();
                gameObject.SetActive(true);
                resumeButton.onConfirm = Resume;
            }
            await resumed.Task;
        }

        public void Resume()
        {
            if (!isPaused)
            {
                return;
            }
            isPaused = false;
            Time.timeScale = resumeTimeScale;
            resumeButton.onConfirm = null;
            gameObject.SetActive(false);
            resumed.TrySetResult(true);
        }
    }
}

namespace Vodeo.GameDesign.Events
{
    public class AlertMenuController : MonoBehaviour
    {
        public AlertMenuView view;

        bool prompting;

        // Shows the alert and completes when the player confirms it; a prompt waits for the one before it.
        public async Task Prompt(string header, string body)
        {
            while (prompting)
            {
                await AsyncUtils.WaitUntil(() => !prompting);
            }
            prompting = true;
            try
            {
                var confirmed = new TaskCompletionSource<bool>();
                Action confirm = () => confirmed.TrySetResult(true);
                view.Show(header, body);
                view.onConfirm += confirm;
                await view.Open();
                await confirmed.Task;
                view.onConfirm -= confirm;
                await view.Close();
            }
            finally
            {
                prompting = false;
            }
        }
    }
}
