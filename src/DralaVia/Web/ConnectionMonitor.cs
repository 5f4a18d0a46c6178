/*
 * Watches connectivity with two static coroutines started on a caller-supplied MonoBehaviour.
 * SendPings starts rounds of PING_COUNT HEAD requests, each tagged with a round number, and Ping
 * stores its result only if that round is still current. Once a second, CheckConnection does one
 * of two things. With no network reachability it shows a localized popup, which is not shown again
 * until dismissed, and removes the indicator. Otherwise it adds a slow-connection indicator when a
 * full round has no successful ping and removes it once any ping succeeds. All state is static, so
 * every instance shares one indicator and one set of results.
 */
namespace DralaVia.Web
{
    using UnityEngine;
    using System.Collections;

    public class ConnectionMonitor : MonoBehaviour
    {
        /// <summary>
        /// Pause after a round's pings before the next round starts, so one full cycle takes about
        /// 4 × 2 + 20 = 28 seconds.
        /// </summary>
        private const float INTERNET_CHECK_INTERVAL = 20.0f;
        private const float PING_INTERVAL = 2.0f;
        private const int PING_COUNT = 4;
        /// <summary>
        /// A ping still waiting after this many seconds of accumulated frame time is abandoned and
        /// counted as failed.
        /// </summary>
        private const float MAX_PING_TIME = 10.0f;

        [SerializeField]
        private UILabel message;

        /// <summary>
        /// Hosts every coroutine; CheckInternetReachability must run first, since SendPings and
        /// Ping start coroutines on it.
        /// </summary>
        private static MonoBehaviour mParent = null;
        private static GameObject mPrefab = null;
        private static GameObject mCurrentIndicator = null;
        /// <summary>
        /// Level index at the moment the indicator was created, compared in OnLevelWasLoaded.
        /// </summary>
        private static int mCurrentLevel = -1;
        private static Vector3 POSITION = new Vector3(0.0f, -230.0f, -910.0f);
        private static bool mDisplayingInternetRequiredPopup = false;

        /// <summary>
        /// Results for the current round only; cleared at each round's start, so it holds 0 to
        /// PING_COUNT entries.
        /// </summary>
        private static BetterList<bool> mCurrentPings = new BetterList<bool>();
        /// <summary>
        /// Incremented each round, so a Ping that finishes after the next round began carries an
        /// older index and its result is dropped.
        /// </summary>
        private static int mCurrentPingIndex = 0;

        public static void CheckInternetReachability(MonoBehaviour parent)
        {
            mParent = parent;
            // Each call starts another pair of endless coroutines beside any already running.
            mParent.StartCoroutine(CheckConnection());
            mParent.StartCoroutine(SendPings());
        }

        private static IEnumerator CheckConnection()
        {
            while (true)
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    // Without this flag the popup would be raised again every second while
                    // offline; DismissedInternetRequiredPopup clears it.
                    if (!mDisplayingInternetRequiredPopup)
                    {
                        GenericPopup.Show(
                            SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["ui_InternetRequired_title"],
                            SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["ui_InternetRequired_message"],
                            new GenericPopup.OnDismissDelegate(DismissedInternetRequiredPopup));

                        mDisplayingInternetRequiredPopup = true;

                        Hide();
                    }
                }
                else
                {
                    bool pingGood = false;
                    // OR of the round's results: one success is enough. Example: false, false,
                    // true gives pingGood true and hides the indicator.
                    for (int index = 0; index < mCurrentPings.size; ++index)
                    {
                        pingGood |= mCurrentPings[index];
                    }

                    // Showing waits for all four results to have failed; partway through a round
                    // with only failures so far, neither branch runs and the indicator stays as it
                    // was.
                    if (!pingGood && mCurrentPings.size >= PING_COUNT)
                    {
                        Show();
                    }
                    else if (pingGood)
                    {
                        Hide();
                    }
                }

                yield return new WaitForSeconds(1.0f);
            }
        }

        private static IEnumerator SendPings()
        {
            while (true)
            {
                mCurrentPings.Clear();
                ++mCurrentPingIndex;

                for (int index = 0; index < PING_COUNT; ++index)
                {
                    // Pings are not awaited; each runs independently while this loop waits
                    // PING_INTERVAL, so slow ones overlap later ones.
                    mParent.StartCoroutine(Ping(mCurrentPingIndex));
                    yield return new WaitForSeconds(PING_INTERVAL);
                }

                yield return new WaitForSeconds(INTERNET_CHECK_INTERVAL);
            }
        }

        private static IEnumerator Ping(int pingIndex)
        {
            float ping = 0.0f;

            HTTP.Request pingRequest = new HTTP.Request("HEAD", "https://app.game.example/content/ping.txt");
            pingRequest.Send();
            // Stops when the request is done, raised an exception, produced a response, or the
            // accumulated time reaches MAX_PING_TIME.
            while (!pingRequest.isDone && pingRequest.exception == null && pingRequest.response == null)
            {
                yield return new WaitForEndOfFrame();
                // Summed from Time.deltaTime, so the timeout follows Time.timeScale rather than
                // wall-clock time.
                ping += Time.deltaTime;

                if (ping >= MAX_PING_TIME)
                {
                    break;
                }
            }

            // Good only with no exception, a response with status 200, and finishing under the
            // time limit.
            bool pingGood = (pingRequest.exception == null && pingRequest.response != null && pingRequest.response.status == 200 && ping < MAX_PING_TIME);
            if (pingIndex == mCurrentPingIndex)
            {
                mCurrentPings.Add(pingGood);
            }
        }

        private static void Show()
        {
            // Returning early keeps at most one indicator alive.
            if (mCurrentIndicator != null)
            {
                return;
            }

            if (mPrefab == null)
            {
                mPrefab = (GameObject)Resources.Load("Prefabs/SlowConnectionIndicator");
            }

            // Parented to the UI main camera's GameObject, then placed at POSITION in its local
            // space.
            mCurrentIndicator = NGUITools.AddChild(UICamera.mainCamera.gameObject, mPrefab);
            mCurrentIndicator.transform.localPosition = POSITION;
            mCurrentLevel = Application.loadedLevel;
        }

        private static void Hide()
        {
            if (mCurrentIndicator == null)
            {
                return;
            }

            NGUITools.Destroy(mCurrentIndicator);
            mCurrentIndicator = null;
        }

        private void Awake()
        {
            this.message.text = SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["ui_SlowConnection_message"];
        }

        private static void DismissedInternetRequiredPopup(GenericPopup sender)
        {
            mDisplayingInternetRequiredPopup = false;
        }

        /// <summary>
        /// Loading a different level drops the reference without destroying anything, letting Show
        /// create a fresh indicator; reloading the same level keeps it.
        /// </summary>
        private void OnLevelWasLoaded(int level)
        {
            if (level != mCurrentLevel)
            {
                mCurrentIndicator = null;
            }
        }
    }
}
