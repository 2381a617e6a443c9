/*
 * Holds two static read-only strings with the Facebook and Twitter redirect link URLs.
 */
using UnityEngine;

public static class ConstValue {
    public static readonly string FACEBOOK_LINK = "http://redirect.gamestudio.example/OurGamesRedirect.html?game=Social_Facebook";
    public static readonly string TWITTER_LINK = "http://redirect.gamestudio.example/OurGamesRedirect.html?game=Social_Twitter";
}
