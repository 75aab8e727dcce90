/*
 * Keeps one reachable instance: Start records it, and GetInstance builds a new GameObject carrying
 * this component when none is recorded yet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayInAppReview : MonoBehaviour
{
    static PlayInAppReview Instance;

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
    }

    public static PlayInAppReview GetInstance()
    {
        if (Instance == null)
        {
            // Start later runs on the added component and stores the same instance again.
            Instance = new GameObject(nameof(PlayInAppReview)).AddComponent<PlayInAppReview>();
        }

        return Instance;
    }

    public void DisplayReviewRequestFlow()
    {
        StartCoroutine(IERequestReviewInfoObject());
    }

    public IEnumerator IERequestReviewInfoObject()
    {
        yield break;
    }
    public IEnumerator IELaunchInAppReviewFlow()
    {
        yield break;
    }
}
