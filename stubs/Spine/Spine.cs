// Stand-in for the Spine runtime (namespaces Spine and Spine.Unity): skeleton data is only the
// animation names and durations that the host gives; there are no bones to pose or draw. The
// animation state keeps the time of each track and raises Start and Complete as the runtime would.
using System;
using UnityEngine;

namespace Spine
{
	public class ExposedList<T>
	{
		public T[] Items = new T[0];

		public int Count { get { return Items.Length; } }

		public void Add(T item)
		{
			Array.Resize(ref Items, Items.Length + 1);
			Items[Items.Length - 1] = item;
		}
	}

	public class Animation
	{
		public string Name { get; private set; }
		public float Duration { get; private set; }

		public Animation(string name, float duration) { Name = name; Duration = duration; }
	}

	public class SkeletonData
	{
		public readonly ExposedList<Animation> Animations = new ExposedList<Animation>();

		public Animation FindAnimation(string animationName)
		{
			return Array.Find(Animations.Items, a => a.Name == animationName);
		}
	}

	public class Skeleton
	{
		public SkeletonData Data { get; private set; }
		public string Skin { get; private set; }

		public Skeleton(SkeletonData data) { Data = data; }

		public void SetSkin(string skinName) { Skin = skinName; }

		/// <summary>
		/// The stand-in has no bones or slots, so the setup pose holds nothing to put back.
		/// </summary>
		public void SetToSetupPose()
		{
		}
	}

	public class TrackEntry
	{
		public Animation Animation;
		public bool Loop;
		public float Time;
		public int LoopCount;
	}

	public class AnimationState
	{
		public delegate void StartEndDelegate(AnimationState state, int trackIndex);
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		public event StartEndDelegate Start;
		public event CompleteDelegate Complete;

		readonly SkeletonData Data;
		readonly TrackEntry[] Tracks = new TrackEntry[4];

		public AnimationState(SkeletonData data) { Data = data; }

		public TrackEntry GetCurrent(int trackIndex) { return Tracks[trackIndex]; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			Animation animation = Data.FindAnimation(animationName);
			if (animation == null)
				throw new ArgumentException("Animation not found: " + animationName);
			TrackEntry entry = new TrackEntry { Animation = animation, Loop = loop };
			Tracks[trackIndex] = entry;
			if (Start != null)
				Start(this, trackIndex);
			return entry;
		}

		/// <summary>
		/// Complete is raised each time a track reaches the end of its animation, once for an
		/// animation that does not loop, with the number of ends so far.
		/// </summary>
		public void Update(float delta)
		{
			for (int i = 0; i < Tracks.Length; ++i)
			{
				TrackEntry entry = Tracks[i];
				if (entry == null)
					continue;
				entry.Time += delta;
				float duration = entry.Animation.Duration;
				while (Tracks[i] == entry && duration > 0f && (entry.Loop || entry.LoopCount == 0) && entry.Time >= duration * (entry.LoopCount + 1))
				{
					entry.LoopCount++;
					if (Complete != null)
						Complete(this, i, entry.LoopCount);
				}
			}
		}
	}
}

namespace Spine.Unity
{
	/// <summary>
	/// Marks a field that names an animation.
	/// </summary>
	public class SpineAnimation : Attribute
	{
	}

	/// <summary>
	/// Makes its skeleton and state in Awake from the skeleton data the host gives, and advances
	/// them each frame by deltaTime x timeScale.
	/// </summary>
	public class SkeletonAnimation : MonoBehaviour
	{
		public SkeletonData skeletonData;
		public bool loop;
		public float timeScale = 1f;
		public Spine.AnimationState state;
		public Skeleton skeleton;

		public Skeleton Skeleton { get { return skeleton; } }

		/// <summary>
		/// The animation on track 0; setting another name starts it, setting the same does nothing.
		/// </summary>
		public string AnimationName
		{
			get
			{
				TrackEntry entry = state.GetCurrent(0);
				return entry == null ? null : entry.Animation.Name;
			}
			set
			{
				if (value != AnimationName)
					state.SetAnimation(0, value, loop);
			}
		}

		void Awake()
		{
			skeleton = new Skeleton(skeletonData);
			state = new Spine.AnimationState(skeletonData);
		}

		void Update()
		{
			state.Update(Time.deltaTime * timeScale);
		}
	}
}
