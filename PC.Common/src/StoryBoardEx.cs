/*
 * Builds WPF storyboards that pop an element open or shut by animating the ScaleX and ScaleY of a
 * ScaleTransform together with the element's Opacity. Each extension method creates
 * DoubleAnimationUsingKeyFrames objects, binds each one to the element and to a property path, and
 * collects them in a new Storyboard that the caller starts. Every path into the transform expects
 * the element's RenderTransform to be a TransformGroup whose first child is a ScaleTransform; any
 * other setup leaves those paths unresolvable when the storyboard begins. The open and close
 * families differ only in key-frame values and in which scale axes they animate or pin.
 */
using System;
using System.Windows.Media.Animation;
using System.Windows;

namespace PC.Common
{
    public static class StoryboardEx
    {
        /// <summary>
        /// Grows the element from nothing on both axes while fading it in: at 0 ms the values are
        /// 0, at 180 ms they reach 1, and the key frame at 300 ms holds 1, so the visible change
        /// finishes at 180 ms but the storyboard's natural length is 300 ms.
        /// </summary>
        public static Storyboard getOpenStoryboard(this UIElement element)
        {

            string targetProperty;
            DoubleAnimationUsingKeyFrames animation;
            // Index [0] in the path selects the first child of the TransformGroup, so the
            // ScaleTransform must be placed before any other transform in the group.
            targetProperty = "(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)";
            animation = new DoubleAnimationUsingKeyFrames();
            // These key frames set no EasingFunction, so each segment interpolates linearly
            // between neighbouring values.
            animation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 0
            });

            animation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(180),
                Value = 1
            });

            // The third frame repeats the previous value, so the final 120 ms only holds the end
            // state, which lengthens the storyboard's Completed timing without changing the look.
            animation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(300),
                Value = 1
            });
            // The target is set per animation rather than on the Storyboard, so the returned board
            // is already bound to this element and needs no target when it is begun.
            Storyboard.SetTargetProperty(animation, new PropertyPath(targetProperty));
            Storyboard.SetTarget(animation, element);

            // The same element and transform are reused; only the axis changes, so both axes
            // follow identical key times and values.
            targetProperty = "(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)";
            DoubleAnimationUsingKeyFrames animation1 = new DoubleAnimationUsingKeyFrames();
            animation1.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 0
            });

            animation1.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(180),
                Value = 1
            });

            animation1.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(300),
                Value = 1
            });
            Storyboard.SetTargetProperty(animation1, new PropertyPath(targetProperty));
            Storyboard.SetTarget(animation1, element);

            // Opacity uses the same 0 → 1 over 180 ms curve as the scale, so size and transparency
            // change in step.
            targetProperty = "(UIElement.Opacity)";
            DoubleAnimationUsingKeyFrames animation2 = new DoubleAnimationUsingKeyFrames();
            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 0
            });

            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(180),
                Value = 1
            });

            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(300),
                Value = 1
            });
            Storyboard.SetTargetProperty(animation2, new PropertyPath(targetProperty));
            Storyboard.SetTarget(animation2, element);
            
            // All three animations start together as siblings in one parallel Storyboard; none is
            // sequenced after another.
            Storyboard board = new Storyboard();
            board.Children.Add(animation);
            board.Children.Add(animation1);
            board.Children.Add(animation2);
            return board;
        }

        /// <summary>
        /// Opens along the horizontal axis only: ScaleX and Opacity go from 0 to 1 over 180 ms,
        /// while ScaleY is kept at 1.
        /// </summary>
        public static Storyboard getOpenStoryboardX(this UIElement element)
        {

            string targetProperty;
            DoubleAnimationUsingKeyFrames animation;
            targetProperty = "(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)";
            animation = new DoubleAnimationUsingKeyFrames();
            animation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 0
            });

            animation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(180),
                Value = 1
            });

            animation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(300),
                Value = 1
            });
            Storyboard.SetTargetProperty(animation, new PropertyPath(targetProperty));
            Storyboard.SetTarget(animation, element);

            targetProperty = "(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)";
            DoubleAnimationUsingKeyFrames animation1 = new DoubleAnimationUsingKeyFrames();
            // A single key frame at 0 ms pins ScaleY at 1 for the whole run, so any earlier
            // collapsed vertical scale cannot remain visible during the horizontal opening.
            animation1.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 1
            });

            Storyboard.SetTargetProperty(animation1, new PropertyPath(targetProperty));
            Storyboard.SetTarget(animation1, element);

            // The fade matches the full open storyboard, so only the scale behaviour differs
            // between the two.
            targetProperty = "(UIElement.Opacity)";
            DoubleAnimationUsingKeyFrames animation2 = new DoubleAnimationUsingKeyFrames();
            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 0
            });

            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(180),
                Value = 1
            });

            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(300),
                Value = 1
            });
            Storyboard.SetTargetProperty(animation2, new PropertyPath(targetProperty));
            Storyboard.SetTarget(animation2, element);

            Storyboard board = new Storyboard();
            board.Children.Add(animation);
            board.Children.Add(animation1);
            board.Children.Add(animation2);
            return board;
        }

        /// <summary>
        /// Opens along the vertical axis only, mirroring getOpenStoryboardX: ScaleX is pinned at 1
        /// while ScaleY and Opacity run from 0 to 1 over 180 ms.
        /// </summary>
        public static Storyboard getOpenStoryboardY(this UIElement element)
        {

            string targetProperty;
            DoubleAnimationUsingKeyFrames animation;
            targetProperty = "(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)";
            animation = new DoubleAnimationUsingKeyFrames();
            // Holding ScaleX at 1 from the start means the element is full width throughout and
            // only its height grows.
            animation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 1
            });

            Storyboard.SetTargetProperty(animation, new PropertyPath(targetProperty));
            Storyboard.SetTarget(animation, element);

            targetProperty = "(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)";
            DoubleAnimationUsingKeyFrames animation1 = new DoubleAnimationUsingKeyFrames();
            animation1.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 0
            });

            animation1.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(180),
                Value = 1
            });

            animation1.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(300),
                Value = 1
            });
            Storyboard.SetTargetProperty(animation1, new PropertyPath(targetProperty));
            Storyboard.SetTarget(animation1, element);

            targetProperty = "(UIElement.Opacity)";
            DoubleAnimationUsingKeyFrames animation2 = new DoubleAnimationUsingKeyFrames();
            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 0
            });

            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(180),
                Value = 1
            });

            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(300),
                Value = 1
            });
            Storyboard.SetTargetProperty(animation2, new PropertyPath(targetProperty));
            Storyboard.SetTarget(animation2, element);

            // The pinned ScaleX animation is still added first, so the board again holds three
            // children, like the other open variants.
            Storyboard board = new Storyboard();
            board.Children.Add(animation);
            board.Children.Add(animation1);
            board.Children.Add(animation2);
            return board;
        }


        /// <summary>
        /// Reverse of getOpenStoryboard: both scale axes and Opacity go from 1 at 0 ms down to 0 at
        /// 180 ms and are held there until 300 ms.
        /// </summary>
        public static Storyboard getCloseStoryboard(this UIElement element)
        {
            string targetProperty;
            DoubleAnimationUsingKeyFrames animation;
            targetProperty = "(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)";
            animation = new DoubleAnimationUsingKeyFrames();
            // Starting at an explicit 1 snaps the element to full size at the first frame even if
            // it was partly scaled when the board begins.
            animation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 1
            });

            animation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(180),
                Value = 0
            });

            animation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(300),
                Value = 0
            });
            Storyboard.SetTargetProperty(animation, new PropertyPath(targetProperty));
            Storyboard.SetTarget(animation, element);

            targetProperty = "(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)";
            DoubleAnimationUsingKeyFrames animation1 = new DoubleAnimationUsingKeyFrames();
            animation1.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 1
            });

            animation1.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(180),
                Value = 0
            });

            animation1.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(300),
                Value = 0
            });
            Storyboard.SetTargetProperty(animation1, new PropertyPath(targetProperty));
            Storyboard.SetTarget(animation1, element);

            // Reaching Opacity 0 at the same moment the scale reaches 0 hides the element
            // completely from 180 ms onward.
            targetProperty = "(UIElement.Opacity)";
            DoubleAnimationUsingKeyFrames animation2 = new DoubleAnimationUsingKeyFrames();
            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 1
            });

            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(180),
                Value = 0
            });

            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(300),
                Value = 0
            });
            Storyboard.SetTargetProperty(animation2, new PropertyPath(targetProperty));
            Storyboard.SetTarget(animation2, element);

            Storyboard board = new Storyboard();
            board.Children.Add(animation);
            board.Children.Add(animation1);
            board.Children.Add(animation2);
            return board;
        }

        /// <summary>
        /// Collapses horizontally: only ScaleX and Opacity are animated from 1 to 0, unlike
        /// getOpenStoryboardX, which pins the other axis.
        /// </summary>
        public static Storyboard getCloseStoryboardX(this UIElement element)
        {
            string targetProperty;
            DoubleAnimationUsingKeyFrames animation;
            targetProperty = "(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)";
            animation = new DoubleAnimationUsingKeyFrames();
            animation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 1
            });

            animation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(180),
                Value = 0
            });

            animation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(300),
                Value = 0
            });
            Storyboard.SetTargetProperty(animation, new PropertyPath(targetProperty));
            Storyboard.SetTarget(animation, element);

            // With no ScaleY animation here, the vertical scale keeps whatever value it had before
            // the board began.
            targetProperty = "(UIElement.Opacity)";
            DoubleAnimationUsingKeyFrames animation2 = new DoubleAnimationUsingKeyFrames();
            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 1
            });

            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(180),
                Value = 0
            });

            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(300),
                Value = 0
            });
            Storyboard.SetTargetProperty(animation2, new PropertyPath(targetProperty));
            Storyboard.SetTarget(animation2, element);

            // Only two children are added, so this board and getCloseStoryboardY do not affect the
            // axis they do not name.
            Storyboard board = new Storyboard();
            board.Children.Add(animation);
            board.Children.Add(animation2);
            return board;
        }


          /// <summary>
          /// Collapses vertically, the counterpart of getCloseStoryboardX: ScaleY and Opacity fall
          /// from 1 to 0 over 180 ms and stay there until 300 ms.
          /// </summary>
          public static Storyboard getCloseStoryboardY(this UIElement element)
        {
            string targetProperty;
            DoubleAnimationUsingKeyFrames animation;
            // The first animation here targets ScaleY rather than ScaleX, and ScaleX is left
            // untouched.
            targetProperty = "(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)";
            animation = new DoubleAnimationUsingKeyFrames();
            animation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 1
            });

            animation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(180),
                Value = 0
            });

            animation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(300),
                Value = 0
            });
            Storyboard.SetTargetProperty(animation, new PropertyPath(targetProperty));
            Storyboard.SetTarget(animation, element);

            targetProperty = "(UIElement.Opacity)";
            DoubleAnimationUsingKeyFrames animation2 = new DoubleAnimationUsingKeyFrames();
            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 1
            });

            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(180),
                Value = 0
            });

            animation2.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(300),
                Value = 0
            });
            Storyboard.SetTargetProperty(animation2, new PropertyPath(targetProperty));
            Storyboard.SetTarget(animation2, element);

            // As in getCloseStoryboardX, the board holds only the scale axis being closed and the
            // fade.
            Storyboard board = new Storyboard();
            board.Children.Add(animation);
            board.Children.Add(animation2);
            return board;
        }




    }
}
