/*
 * Pairs of enter and exit animations for an activity change. OverridePendingTransition takes
 * effect only when it is called right after StartActivity or Finish. SlideIn and SlideOut mirror
 * each other, as do PushUp and PushDown.
 */
using Android.App;

namespace Torvotor.App.Android.Helpers
{
	public static class AnimatorHelper
	{

	    public static void SlideIn(Activity activity)
	    {
	        activity.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
	    }

	    public static void SlideOut(Activity activity)
	    {
	        activity.OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
	    }

	    public static void PushUp(Activity activity)
	    {
            activity.OverridePendingTransition(Resource.Animation.push_up_in, Resource.Animation.push_up_out);
	    }

	    public static void PushDown(Activity activity)
	    {
            activity.OverridePendingTransition(Resource.Animation.push_down_in, Resource.Animation.push_down_out);
	    }
	}
}
