/*
 * Stand-in for the Behavior Designer plug-in's runtime (BehaviorDesigner.Runtime, .Tasks), written from
 * the game's tasks and callers: TaskStatus, Task/Action/Conditional, the task attributes, and the Behavior
 * component that runs the tasks.
 * The trees are editor assets and are not written. The rule instead: a Behavior's tree is its `branches`,
 * a list of task sequences that whoever builds the object fills (the host's prefab table, or code), e.g.
 *   behavior.AddBranch(new IsDead());
 *   behavior.AddBranch(new HasAttackTarget(), new Attack());
 * Each frame while the behavior runs (and the component is enabled) the branches are tried in order (a
 * selector); inside a branch the tasks run in order (a sequence), so a Conditional that fails gates the
 * tasks after it. A failed branch passes on to the next branch; a task that answers Running is resumed
 * next frame; a branch that succeeds ends the pass, and the next frame starts again from the first branch.
 * A task gets OnStart when it is entered, OnUpdate each tick, OnEnd when it answers Success or Failure.
 * Each Behavior runs its own copies of the listed tasks (made on its first tick; they get OnAwake then),
 * with gameObject and transform set. EnableBehavior starts (or resumes) it; DisableBehavior() stops it
 * (OnEnd for the running task), DisableBehavior(true) pauses it (OnPause). With startWhenEnabled (true by
 * default) it starts when the component is enabled; disabling the component pauses it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	public enum TaskStatus
	{
		Failure,
		Success,
		Running
	}

	public abstract class Task
	{
		public GameObject gameObject;
		public Transform transform;

		public virtual void OnAwake() { }
		public virtual void OnStart() { }
		public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
		public virtual void OnEnd() { }
		public virtual void OnPause(bool paused) { }

		internal Task CopyFor(GameObject go)
		{
			Task copy = (Task)MemberwiseClone();
			copy.gameObject = go;
			copy.transform = go.transform;
			return copy;
		}
	}

	public abstract class Action : Task { }

	public abstract class Conditional : Task { }

	[AttributeUsage(AttributeTargets.Class)]
	public class TaskCategoryAttribute : Attribute
	{
		public readonly string category;
		public TaskCategoryAttribute(string category) { this.category = category; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class TaskIconAttribute : Attribute
	{
		public readonly string iconPath;
		public TaskIconAttribute(string iconPath) { this.iconPath = iconPath; }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
	public class TooltipAttribute : Attribute
	{
		public readonly string tooltip;
		public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
	}
}

namespace BehaviorDesigner.Runtime
{
	using BehaviorDesigner.Runtime.Tasks;

	public class Behavior : MonoBehaviour
	{
		public bool startWhenEnabled = true;
		// The tree: a selector over sequences of tasks (see the top of this file).
		public List<Task[]> branches = new List<Task[]>();

		[NonSerialized] private Behavior builtFor;
		[NonSerialized] private Task[][] tree;
		[NonSerialized] private bool running;
		[NonSerialized] private bool paused;
		[NonSerialized] private Task active;
		[NonSerialized] private int branch = -1;
		[NonSerialized] private int index;

		public void AddBranch(params Task[] tasks)
		{
			branches.Add(tasks);
		}

		public void EnableBehavior()
		{
			if (paused)
			{
				paused = false;
				running = true;
				if (active != null && builtFor == this)
					active.OnPause(false);
				return;
			}
			running = true;
		}

		public void DisableBehavior(bool pause = false)
		{
			if (!running && !paused)
				return;
			Task current = builtFor == this ? active : null;
			if (pause)
			{
				if (running)
				{
					running = false;
					paused = true;
					if (current != null)
						current.OnPause(true);
				}
				return;
			}
			running = false;
			paused = false;
			active = null;
			branch = -1;
			index = 0;
			if (current != null)
				current.OnEnd();
		}

		// Makes this behavior's own copies of the listed tasks, on its first tick.
		private void Build()
		{
			builtFor = this;
			active = null;
			branch = -1;
			index = 0;
			tree = new Task[branches.Count][];
			for (int b = 0; b < tree.Length; b++)
			{
				Task[] listed = branches[b] ?? new Task[0];
				tree[b] = new Task[listed.Length];
				for (int i = 0; i < listed.Length; i++)
					tree[b][i] = listed[i].CopyFor(gameObject);
			}
			foreach (Task[] sequence in tree)
				foreach (Task task in sequence)
					task.OnAwake();
		}

		void OnEnable()
		{
			if (paused || startWhenEnabled)
				EnableBehavior();
		}

		void OnDisable()
		{
			DisableBehavior(true);
		}

		void OnDestroy()
		{
			DisableBehavior();
		}

		void Update()
		{
			if (!running)
				return;
			if (builtFor != this)
				Build();
			Tick();
		}

		private void Tick()
		{
			int b = branch < 0 ? 0 : branch;
			int i = branch < 0 ? 0 : index;
			for (; b < tree.Length; b++, i = 0)
			{
				Task[] sequence = tree[b];
				TaskStatus status = TaskStatus.Success;
				for (; i < sequence.Length; i++)
				{
					Task task = sequence[i];
					if (active != task)
					{
						active = task;
						task.OnStart();
						if (active != task)
							return;
					}
					status = task.OnUpdate();
					// The task stopped this behavior (IsDead, IsGameOver): the pass ends here.
					if (active != task)
						return;
					if (status == TaskStatus.Running || !running)
					{
						branch = b;
						index = i;
						return;
					}
					active = null;
					task.OnEnd();
					if (status == TaskStatus.Failure)
						break;
				}
				branch = -1;
				index = 0;
				if (status != TaskStatus.Failure || !running)
					return;
			}
		}
	}
}
