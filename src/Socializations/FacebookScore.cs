/*
 * Data shapes for a scores reply: FacebookScoreResult holds a list of FacebookScore entries, each
 * pairing an integer score with a FacebookUser.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Socializations
{
    public class FacebookScore
    {
        public FacebookScore()
        { }

        public int score { get; set; }
        public FacebookUser user { get; set; }
    }

    public class FacebookScoreResult
    {
        public FacebookScoreResult()
        { }
        public System.Collections.Generic.IList<FacebookScore> data { get; set; }
    }
}
