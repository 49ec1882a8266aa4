/*
 * Holds UI strings as static fields, each filled by calling the SmartLocalization Localize()
 * extension on a resource key. All fields are set in one pass by the type's static initializer, no
 * later than the first read of any field. After that they are plain strings, so a language chosen
 * after that point does not change them.
 */
using UnityEngine;
using SmartLocalization;

namespace Assets
{
    /// <summary>
    /// Despite the Id suffix on many names, every field holds the translated text rather than the
    /// key.
    /// </summary>
    public static class LocalizedText
    {
        /// <summary>
        /// Callers read these fields directly; a field only changes if code assigns it, since none
        /// is readonly.
        /// </summary>
        public static string GoTimerLabelId = "go_timer_lamel_id".Localize();
        public static string StoreConnectingId = "store_connecting_id".Localize();
        public static string StoreConnectErrorId = "store_connect_error_id".Localize();

        public static string RequestAdsDataId = "request_ads_data_id".Localize();
        public static string AdsUnavaliableId = "ads_unavaliable_id".Localize();

        public static string AdsRewardLabel = "ads_reward_label".Localize();
        public static string WatchAdsId = "watch_ad_id".Localize();
        public static string GetExtraLivesId = "get_extra_lives_id".Localize();
        public static string GetAdsDataError = "get_ads_data_error".Localize();

        public static string ReviveLabelId = "revive_label_id".Localize();
        public static string NeedMoreLabelId = "need_more_label_id".Localize();
        public static string ShareTextId = "share_text_id".Localize();

        public static string LetsGoId = "lets_go_id".Localize();
        public static string GoodJobId = "good_job_id".Localize();
        public static string WellDodeId = "well_done_id".Localize();

        /// <summary>
        /// The key here differs from its field name, so searching resources by field name will not
        /// find it.
        /// </summary>
        public static string InternetConnectionErrorId = "internet_connection_error".Localize();
        public static string SocialServiceConnectErrorId = "social_service_connect_error_id".Localize();

        public static string NotAvailableId = "not_available_id".Localize();
        
        public static string StartTutorialId = "start_tutorial_id".Localize();
        public static string StatusId = "status_id".Localize();
        public static string AchievementId = "achievement_id".Localize();

        public static string TutorialHeartsStart = "tutorial_hearts_start".Localize();
        public static string TutorialHeartsEnd = "tutorial_hearts_end".Localize();

        public static string FriendBeaten = "friend_beaten".Localize();

        /// <summary>
        /// From here down each key is spelled exactly like its field name, unlike the lowercase
        /// keys above.
        /// </summary>
        public static string AchievementPercentDone = "AchievementPercentDone".Localize();
        public static string PurchasesRestored = "PurchasesRestored".Localize();

        /// <summary>
        /// These task descriptions are fetched like the rest and carry no task data of their own.
        /// </summary>
        public static string CountStepsTaskId = "CountStepsTaskId".Localize();
        public static string DoubleRotateWorldTaskId = "DoubleRotateWorldTaskId".Localize();
        public static string ReviveTaskId = "ReviveTaskId".Localize();
        public static string RotateWorldTaskId = "RotateWorldTaskId".Localize();
        public static string BackStepsTaskId = "BackStepsTaskId".Localize();
        public static string InRowDoubleStepId = "InRowDoubleStepId".Localize();
        public static string ReversesRoundTaskId = "ReversesRoundTaskId".Localize();
        public static string TakeHeartTaskId = "TakeHeartTaskId".Localize();

        public static string GetYourRewardId = "GetYourRewardId".Localize();
        public static string NextTaskInId = "NextTaskInId".Localize();

        /// <summary>
        /// These last two texts are built in the same single pass as every other field.
        /// </summary>
        public static string VideoClosed = "VideoClosed".Localize();
        public static string VideoDismissed = "VideoDismissed".Localize();

    }
}
