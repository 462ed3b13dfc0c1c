/*
 * Runs a popup where a dashboard panel and its sub-panels (login, favorites, about) slide over a
 * fading background. Only one panel is current at a time; SlideIn slides the previous one out and
 * disables it, then slides the target in. The show and close buttons toggle the popup: they open
 * it when it is inactive, close it when the dashboard is current, and otherwise return to the
 * dashboard. Favorites are read from a stored blob and shown as pooled panels that fade in.
 */
using System.Collections.Generic;

using UnityEngine;

public class DashboardPopupState : GameState
{
    public float slideSpeed = 10.0f;
    public float fadeSpeed = 15.0f;

    public GameObject dashboardBehaviours;

    /// <summary>
    /// The panel now shown; prevSlider holds the one SlideIn is sliding out.
    /// </summary>
    public TweenSlide currentSlider;
    public TweenSlide prevSlider;
    public TweenSlide dashboardPanel;
    public TweenSlide loginPanel;
    public TweenSlide signupPanel;
    public TweenSlide favoritesPanel;
    public TweenSlide aboutPanel;

    public TweenImageColor fadingBackground;

    public Transform favoritesContentPanel;
    public PoolObject favoritePanelPrefab;

    public FadeHandler favoritesFadeHandler;

    public int favoritesPadding = 3;

    ObjectPool favoritePanelPool;

    public override void OnTransitionIn()
    {
        dashboardBehaviours.SetActive(true);

        currentSlider = dashboardPanel;
        dashboardPanel.gameObject.SetActive(true);
        // The transition in completes when the dashboard slide finishes; the background fade is
        // not awaited.
        dashboardPanel.BeginSlide(true, slideSpeed, 0.0f, 1.0f, 0, OnTransitionInComplete);

        fadingBackground.gameObject.SetActive(true);
        fadingBackground.BeginFadeTo(true, fadeSpeed, 0.0f, 1.0f, 0, null);
    }

    /// <summary>
    /// Completion follows the dashboard slide if the dashboard is active; otherwise it follows the
    /// current sub-panel's slide, or happens at once if no sub-panel is showing.
    /// </summary>
    public override void OnTransitionOut()
    {
        dashboardBehaviours.SetActive(true);

        if (dashboardPanel.gameObject.activeSelf)
        {
            dashboardPanel.BeginSlide(false, slideSpeed, 0.0f, 1.0f, 0, () =>
            {
                dashboardPanel.gameObject.SetActive(false);
                OnTransitionOutComplete();
            });

            // An open sub-panel slides out alongside the dashboard and clears currentSlider when
            // its slide ends.
            if (currentSlider != null && currentSlider != dashboardPanel)
            {
                currentSlider.BeginSlide(false, slideSpeed, 0.0f, 1.0f, 0, () =>
                {
                    currentSlider = null;
                });
            }
        }
        else
        {
            if (currentSlider != null && currentSlider != dashboardPanel)
            {
                currentSlider.BeginSlide(false, slideSpeed, 0.0f, 1.0f, 0, () =>
                {
                    OnTransitionOutComplete();
                });
            }
            else
            {
                OnTransitionOutComplete();
            }
        }
        fadingBackground.BeginFadeTo(false, fadeSpeed, 0.0f, 1.0f, 0, () =>
        {
            fadingBackground.gameObject.SetActive(false);
        });

    }

    public override void OnTransitionOutComplete()
    {
        dashboardBehaviours.SetActive(false);
        base.OnTransitionOutComplete();
    }

    //UI Callbacks
    public void Click_OnShow()
    {
        if (!dashboardBehaviours.activeSelf)
        {
            Singleton<StateManager>.Instance.TransitionToState(this);
            return;
        }
        else if (currentSlider == dashboardPanel)
        {
            Singleton<StateManager>.Instance.TransitionOutPopup();
            return;
        }
        SlideIn(dashboardPanel);
    }

    public void Click_OnLogin()
    {
        SlideIn(loginPanel);
        Singleton<LoginManager>.Instance.Show();
    }

    public void Click_Favorites()
    {
        SlideIn(favoritesPanel);
        LoadFavorites();
    }

    public void Click_OnAbout()
    {
        SlideIn(aboutPanel);
    }

    public void Click_OnClose()
    {
        if (currentSlider == dashboardPanel)
        {
            Singleton<StateManager>.Instance.TransitionOutPopup();
            return;
        }
        SlideIn(dashboardPanel);
    }

    /// <summary>
    /// Loads favorites from Favorites blob.
    /// </summary>
    public void LoadFavorites()
    {

        if (favoritePanelPool == null)
        {
            favoritePanelPool = new ObjectPool(favoritePanelPrefab, 25, 500);
        }

        string[] favorites = DataManager.GetBlob("favorites");

        // Every pooled panel is handed back first, so a reload starts from an empty list.
        List<PoolObject> poolObjects = favoritePanelPool.RetrieveAll();
        for (int i = 0; i < poolObjects.Count; i++)
        {
            poolObjects[i].MakeAvailable();
        }

        // With no favorites a single placeholder panel is shown, with no position set and no fade.
        if (favorites.Length == 0)
        {
            PoolObject placeholderObject = favoritePanelPool.Retrieve();
            if (placeholderObject == null)
            {
                return;
            }
            FavoritePanel panel = placeholderObject.GetComponent<FavoritePanel>();
            panel.Setup("No favorites!", string.Empty);
            panel.transform.SetParent(favoritesContentPanel);
            panel.gameObject.SetActive(true);
            panel.transform.localScale = new Vector3(1, 1, 1);
            return;
        }

        Vector3 position = favoritePanelPrefab.transform.localPosition;
        float height = favoritePanelPrefab.GetComponent<RectTransform>().rect.height;

        List<TweenFadeTo> parentTweens = new List<TweenFadeTo>();

        for (int i = 0; i < favorites.Length; i++)
        {
            PoolObject poolObject = favoritePanelPool.Retrieve();

            // If the pool runs out, the method returns before the fade starts.
            if (poolObject == null)
            {
                return;
            }

            int index = favorites[i].IndexOf("-", 0);
            if (index == -1)
            {
                Debug.Log("ERROR :" + favorites.Length + ": " + favorites[i]);
                continue;
            }
            string id = favorites[i].Substring(0, index);
            string result = favorites[i].Substring(index + 1, favorites[i].Length - index - 1);
            FavoritePanel panel = poolObject.GetComponent<FavoritePanel>();
            panel.gameObject.SetActive(true);
            panel.Setup(result, id);
            panel.transform.SetParent(favoritesContentPanel);
            panel.transform.localScale = new Vector3(1, 1, 1);
            panel.transform.localPosition = position;
            position.y -= (height + favoritesPadding);
            TweenFadeTo tween = panel.GetComponent<TweenFadeTo>();
            tween.Recalculate();
            parentTweens.Add(tween);

        }

        favoritesFadeHandler.BeginFade(true, parentTweens, () =>
        {
        });
    }


    /// <summary>
    /// The previous panel is disabled only after its slide out ends, while the target is enabled
    /// and slides in at once.
    /// </summary>
    void SlideIn(TweenSlide targetSlider)
    {
        prevSlider = currentSlider;
        if (prevSlider != null)
        {
            prevSlider.BeginSlide(false, slideSpeed, 0.0f, 1.0f, 0, () =>
            {
                prevSlider.gameObject.SetActive(false);
            });
        }
        currentSlider = targetSlider;
        currentSlider.gameObject.SetActive(true);
        currentSlider.BeginSlide(true, slideSpeed, 0.0f, 1.0f, 0, null);
    }

    /// <summary>
    /// Only the first question is used, and the popup closes only if the draggable reports it
    /// inserted a new question.
    /// </summary>
    public void OnGetQuestionComplete(List<QuestionStruct> questions)
    {
        if (questions.Count > 0)
        {
            QuestionStruct question = questions[0];
            bool newQuestion = Singleton<Common>.Instance.draggable.InsertQuestion(question);
            if (newQuestion)
            {
                Singleton<StateManager>.Instance.TransitionOutPopup();
            }
        }

    }
}
