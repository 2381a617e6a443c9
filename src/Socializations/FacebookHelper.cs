/*
 * Wraps the Facebook SDK for one scene-wide object. Awake starts the SDK; Login moves State from
 * Idle to Logining and, through AuthCallback, to Logined or LoginFailed, telling listeners through
 * LoginCallback. After a successful login the app score list is read once, which fills Score with
 * the player's own best. SubmitNewScore then posts only scores above that value. The other
 * requests do nothing while logged out and hand their answers to the caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Newtonsoft.Json;
using UnityEngine;

namespace Socializations {

    public class FacebookHelper : MonoBehaviour
    {
        // --------------------------------------------------
        // Variabls
        // --------------------------------------------------
        public AnalyticManager analyticManager;

        /// <summary>
        /// Set by the first instance to wake; later instances do not replace it.
        /// </summary>
        public static FacebookHelper instance { get; private set; }

        /// <summary>
        /// Gets the login callback list.
        /// </summary>
        public event Action<bool> LoginCallback = delegate { };

        public FacebookState State { get; private set; }
        
        public string Id
        {
            get { return FB.UserId; }
        }

        /// <summary>
        /// Highest known score of the signed-in user, taken from UpdateFriendScores or from the
        /// last accepted SubmitNewScore.
        /// </summary>
        public int Score { get; private set; }

        /// <summary>
        /// The last "/me" answer as the graph sent it.
        /// </summary>
        public string meFullJSON { get; private set; }

        public bool Logined {
            get{
                return State == FacebookState.Logined;
            }
        }
        // --------------------------------------------------
        // Start
        // --------------------------------------------------
        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }

            State = FacebookState.Idle;
            
            // A fresh SDK is initialized; an already initialized one only has the app activation
            // sent again.
            if (!FB.IsInitialized)
            {
                FB.Init(InitCallback, OnHideUnity);
            }
            else
            {
                FB.ActivateApp();
            }
        }

        private void InitCallback()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
                // After a successful init the SDK is signed out, so reaching Logined always goes
                // through Login.
                FB.Logout();
            }
            else
            {
                Debug.Log("[FACEBOOK] Failed to Initialize the Facebook SDK");
            }
        }

        private void OnHideUnity(bool isGameShown)
        {
            if (!isGameShown)
            {
                // Pauses game time while the SDK's own UI covers the game and resumes it when the
                // game is shown again.
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }
        }

        public void Login()
        {
            if (analyticManager != null)
            {
                analyticManager.LogEvent("Account_Login", "Fb", "Enter");
            }
            State = FacebookState.Logining;
            string scope = "publish_actions,public_profile,user_friends,user_games_activity";
            FB.Login(scope, AuthCallback);
        }
        
        public void Logout()
        {
            FB.Logout();
            State = FacebookState.Idle;
        }

        /// <summary>
        /// Authorizes the callback.
        /// </summary>
        private void AuthCallback(FBResult result)
        {
            if (FB.IsLoggedIn)
            {
                State = FacebookState.Logined;
                // Listeners run before the score list is fetched, so Score may still hold its old
                // value inside their handlers.
                LoginCallback.Invoke(true);
                
                UpdateFriendScores();

            }
            else
            {
                if (analyticManager != null)
                {
                    analyticManager.LogEvent("Account_Login", "Fb", "SocialFailed");
                }
                Debug.Log("[FACEBOOK] User cancelled login");
                State = FacebookState.LoginFailed;
                LoginCallback.Invoke(false);
            }

        }

        public void Idle()
        {
            State = FacebookState.Idle;
        }

        /// <summary>
        /// Submits a new score.
        /// </summary>
        /// <param name="score">The score of the facebook user.</param>
        /// <param name="callback">Callback..</param>
        public void SubmitNewScore(int score, Action<FBResult> callback = null)
        {
            if (!FB.IsLoggedIn)
            {
                return;
            }

            // Only a new best is posted. For example, with Score 50, submitting 40 returns at
            // once; submitting 60 sets Score to 60 before the POST, so a failed post is not
            // retried for 60.
            if (score <= Score)
            {
                return;
            }

            Score = score;

            var scores = new Dictionary<string, string>();

            scores["score"] = score.ToString();

            FB.API("/" + FB.UserId + "/scores", HttpMethod.POST,
                response => {
                    if (callback != null)
                    {
                        callback.Invoke(response);
                    }
                }, scores);

        }

        /// <summary>
        /// Updates the friend scores.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void UpdateFriendScores(Action<IDictionary<int, IList<FacebookScore>>> callback = null)
        {
            if (!FB.IsLoggedIn)
            {
                return;
            }

            FB.API("/" + FB.AppId + "/scores", HttpMethod.GET, 
                response => {

                    // On any error or empty answer the callback still runs, with an empty
                    // dictionary.
                    var results = new Dictionary<int, IList<FacebookScore>>();
                
                    if (response != null && string.IsNullOrEmpty(response.Error) && !string.IsNullOrEmpty(response.Text))
                    {
                        FacebookScoreResult result = JsonConvert.DeserializeObject<FacebookScoreResult>(response.Text);
                        if (result != null)
                        {
                            foreach (FacebookScore score in result.data)
                            {
                                // update our own facebook score
                                if (score.user.id == Id)
                                {
                                    Score = score.score;
                                }

                                // Entries are grouped by score: two friends with 30 both land in
                                // the list under key 30.
                                if (!results.ContainsKey(score.score))
                                {
                                    var scores = new List<FacebookScore>();
                                    results.Add(score.score, scores);
                                }
                            
                                results[score.score].Add(score);
                            }
                        }
                    }
                
                    if (callback != null)
                    {
                        callback.Invoke(results);
                    }

                },null);

        }

        /// <summary>
        /// Download a user's profile texture.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="callback">Callback.</param>
        public void LoadProfile(string userId, Action<string, Texture2D> callback = null)
        {
            if (!FB.IsLoggedIn)
            {
                return;
            }

            FB.API("/" + userId + "/picture?type=normal", HttpMethod.GET, 
                response => {
                
                    // The callback runs only when a texture arrives; on failure the caller gets no
                    // call.
                    if (response != null && string.IsNullOrEmpty(response.Error) && response.Texture != null)
                    {
                        if (callback != null)
                        {
                            callback.Invoke(userId, response.Texture);
                        }
                    }
                
                }, null);
        }

        /// <summary>
        /// Loads the signed-in user's profile and keeps its JSON in meFullJSON.
        /// </summary>
        public void getMe(Action<string, FacebookMeResult> completionHandler)
        {
            if (!FB.IsLoggedIn)
            {
                return;
            }

            FB.API("/me", HttpMethod.GET,
                response => {
                    if (!string.IsNullOrEmpty(response.Error))
                    {
                        completionHandler.Invoke(response.Error, null);
                        return;
                    }

                    // The raw text is kept before parsing so meFullJSON holds the exact graph
                    // answer.
                    meFullJSON = response.Text;
                    completionHandler.Invoke(null, JsonConvert.DeserializeObject<FacebookMeResult>(response.Text));
                }, null);
        }

        /// <summary>
        /// Loads the signed-in user's friends.
        /// </summary>
        public void getFriends(Action<string, FacebookFriendsResult> completionHandler)
        {
            if (!FB.IsLoggedIn)
            {
                return;
            }

            FB.API("/me/friends", HttpMethod.GET,
                response => {
                    if (!string.IsNullOrEmpty(response.Error))
                    {
                        completionHandler.Invoke(response.Error, null);
                        return;
                    }

                    completionHandler.Invoke(null, JsonConvert.DeserializeObject<FacebookFriendsResult>(response.Text));
                }, null);
        }

        /// <summary>
        /// Reads a graph path; the answer comes as Hashtable, ArrayList and double values.
        /// </summary>
        public void graphRequest(string graphPath, Action<string, object> completionHandler)
        {
            if (!FB.IsLoggedIn)
            {
                return;
            }

            FB.API(graphPath, HttpMethod.GET,
                response => {
                    if (!string.IsNullOrEmpty(response.Error))
                    {
                        completionHandler.Invoke(response.Error, null);
                        return;
                    }

                    // The MiniJSON result is converted by ToGraphObject before it reaches the
                    // caller.
                    completionHandler.Invoke(null, ToGraphObject(Facebook.MiniJSON.Json.Deserialize(response.Text)));
                }, null);
        }

        /// <summary>
        /// Posts a message with a link on the signed-in user's feed.
        /// </summary>
        public void postMessageWithLink(string message, string link, string linkName, Action<string, object> completionHandler)
        {
            if (!FB.IsLoggedIn)
            {
                return;
            }

            var post = new Dictionary<string, string>();

            post["message"] = message;
            post["link"] = link;
            post["name"] = linkName;

            FB.API("/me/feed", HttpMethod.POST,
                response => {
                    if (completionHandler != null)
                    {
                        // The handler always runs when given and gets both the error text and the
                        // response text, whether or not the post succeeded.
                        completionHandler.Invoke(response.Error, response.Text);
                    }
                }, post);
        }

        /// <summary>
        /// Recursively turns MiniJSON output into Hashtable, ArrayList and double values, leaving
        /// everything else as it is. For example {"a":[1,2]} becomes a Hashtable whose "a" entry is
        /// an ArrayList holding 1.0 and 2.0.
        /// </summary>
        private static object ToGraphObject(object value)
        {
            var dictionary = value as IDictionary<string, object>;
            if (dictionary != null)
            {
                var table = new Hashtable();
                foreach (KeyValuePair<string, object> entry in dictionary)
                {
                    table[entry.Key] = ToGraphObject(entry.Value);
                }
                return table;
            }

            var list = value as IList<object>;
            if (list != null)
            {
                var array = new ArrayList();
                foreach (object item in list)
                {
                    array.Add(ToGraphObject(item));
                }
                return array;
            }

            // Whole numbers come from MiniJSON as long and are widened to double, so callers read
            // every number as the same type.
            if (value is long)
            {
                return (double)(long)value;
            }

            return value;
        }
        
    }

}
