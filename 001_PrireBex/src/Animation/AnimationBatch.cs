/*
 * Drives a list of property-animation instructions on one target through the module's animator,
 * and records the id of each running animation on its instruction. RegisterGameModule must be
 * called before anything runs, because every start and cancel goes through ParentModule.Animator.
 * Execute cancels everything, then starts each auto-execute instruction. Each start hands
 * instruction.Finished to the animator as its completion callback. InstructionFinished then chains
 * to another instruction, repeats the same one, or swaps its endpoints and plays it back. A
 * CurrentAnimationID of 0 marks an instruction as idle.
 */
using System;
using System.Collections.Generic;

namespace PrireBex.Animation
{
	/// <summary>
	/// A batch of custom instructions that can be performed on object properties.
	/// </summary>
	public class AnimationBatch
	{
		#region Instance Fields

		/// <summary>
		/// The list order is the order that GoToNextAnimation chains through; callers fill it after
		/// construction.
		/// </summary>
		public List<AnimationBatchInstruction> Instructions;

		#endregion

		#region Properties

		public PrireBex.Game.GameModule ParentModule { get; private set; }

		#endregion

		#region Construction

		public void RegisterGameModule(Game.GameModule module)
		{
			ParentModule = module;
		}

		/// <summary>
		/// Constructs a new animation batch.
		/// </summary>
		public AnimationBatch()
		{
			if (Instructions == null) Instructions = new List<AnimationBatchInstruction>();
		}

		/// <summary>
		/// Ends all animations on all properties this batch controls.
		/// </summary>
		public void EndAllAnimations()
		{
			if (Instructions == null)
			{
				return;
			}

			foreach (AnimationBatchInstruction i in Instructions)
			{
				// Only instructions with a nonzero id are running; resetting the id to 0 lets
				// ExecuteInstruction accept them again.
				if (i.CurrentAnimationID != 0)
				{
					ParentModule.Animator.CancelAnimation(i.CurrentAnimationID);
					i.CurrentAnimationID = 0;
				}
			}
		}

		#endregion

		#region Instruction Control

		/// <summary>
		/// Executes all auto-executable instructions.
		/// </summary>
		public void Execute(IAnimatable target)
		{
			if (Instructions == null)
			{
				return;
			}

			// Without cancelling first, any instruction still running from an earlier call would
			// make ExecuteInstruction throw.
			EndAllAnimations();
			foreach (AnimationBatchInstruction i in Instructions)
			{
				if (!i.AutoExecute)
				{
					continue;
				}

				ExecuteInstruction(target, i);
			}
		}

		/// <summary>
		/// Executes a specific instruction from the specified property state.
		/// </summary>
		/// <param name="target">What object is this instruction running on?</param>
		/// <param name="instruction">The instruction we are going to be running.</param>
		public void ExecuteInstruction(IAnimatable target, AnimationBatchInstruction instruction)
		{
			ExecuteInstruction(target, instruction, null);
		}

		/// <summary>
		/// Executes a specific instruction from the specified property state.
		/// </summary>
		/// <param name="target">What object is this instruction running on?</param>
		/// <param name="instruction">The instruction we are going to be running.</param>
		/// <param name="instructionFinishDelegate">What to do when this instruction ends?</param>
		public void ExecuteInstruction(IAnimatable target, AnimationBatchInstruction instruction, AnimationInstance.AnimationFinishedDelegate instructionFinishDelegate)
		{
			// An instruction plays at most one animation at a time, so callers must wait for it to
			// finish or call EndAllAnimations first.
			if (instruction.CurrentAnimationID != 0)
			{
				throw new Exception("Current animation must finsih before starting a new one.");
			}

			// These are stored on the instruction for use after the animation ends. OnFinished is
			// overwritten on every start, so the overloads without a delegate clear any earlier
			// one.
			instruction.Batch = this;
			instruction.Target = target;
			instruction.OnFinished = instructionFinishDelegate;

			uint animationID = ParentModule.Animator.Animate(
				target, 
				instruction.PropertyName, 
				instruction.StartValue, 
				instruction.EndValue, 
				instruction.Duration, 
				instruction.Finished, 
				instruction.AnimationCurve,
				false
			);

			// This id is the one EndAllAnimations later passes to CancelAnimation.
			instruction.CurrentAnimationID = animationID;
		}

		/// <summary>
		/// Executes a specific instruction from the current property state.
		/// </summary>
		/// <param name="target">What object is this instruction running on?</param>
		/// <param name="instruction">The instruction we are going to be running.</param>
		public void ExecuteInstructionFromCurrentState(IAnimatable target, AnimationBatchInstruction instruction)
		{
			ExecuteInstructionFromCurrentState(target, instruction, null);
		}

		/// <summary>
		/// Executes a specific instruction from the current property state.
		/// </summary>
		/// <param name="target">What object is this instruction running on?</param>
		/// <param name="instruction">The instruction we are going to be running.</param>
		/// <param name="instructionFinishDelegate">What to do when this instruction ends?</param>
		public void ExecuteInstructionFromCurrentState(IAnimatable target, AnimationBatchInstruction instruction, AnimationInstance.AnimationFinishedDelegate instructionFinishDelegate)
		{
			if (instruction.CurrentAnimationID != 0)
			{
				throw new Exception("Current animation must finsih before starting a new one.");
			}

			instruction.Batch = this;
			instruction.Target = target;
			instruction.OnFinished = instructionFinishDelegate;

			// Unlike ExecuteInstruction, no StartValue is passed, so per the summary the animation
			// begins from the property's present value, and StartValue stays unchanged.
			uint animationID = ParentModule.Animator.Animate(
				target, 
				instruction.PropertyName, 
				instruction.EndValue, 
				instruction.Duration, 
				instruction.Finished, 
				instruction.AnimationCurve,
				false
			);

			instruction.CurrentAnimationID = animationID;
		}

		/// <summary>
		/// Detects when we can stat the next animation for this instruction.
		/// </summary>
		public void InstructionFinished(IAnimatable target, AnimationBatchInstruction instruction)
		{
			// Locks on the batch so that handling a finish cannot interleave with Dispose clearing
			// the list.
			lock (this)
			{
				// The id is cleared first so that the restarts below pass the busy check in
				// ExecuteInstruction.
				instruction.CurrentAnimationID = 0;

				switch (instruction.EndEvent)
				{
					case AnimationBatchInstructionEndEvent.GoToNextAnimation:
						//Look for next auto executable animation...
						int instructionCurrentIndex = Instructions.IndexOf(instruction);
						int instructionWrappedIndex = PrireBex.DreamMath.WrapIndex(Instructions.Count, instructionCurrentIndex + 1);
						if ((instructionWrappedIndex > instructionCurrentIndex && Instructions[instructionWrappedIndex].AutoExecute) ||
							(instructionWrappedIndex < instructionCurrentIndex))
						{
							//That means we have to loop back to the start to find a new auto animation...
							instructionWrappedIndex = 0;
							for (int i = 0; i < Instructions.Count; i++)
							{
								if (i > instructionCurrentIndex)
								{
									break;
								}

								if (Instructions[i].AutoExecute)
								{
									instructionWrappedIndex = i;
								}
							}
						}

						// The chosen instruction starts from its own StartValue with no finish
						// delegate.
						ExecuteInstruction(target, Instructions[instructionWrappedIndex]);

						break;
					case AnimationBatchInstructionEndEvent.Loop:
						// Replays from StartValue to EndValue again, without the finish delegate
						// that was passed originally.
						ExecuteInstruction(target, instruction);
						break;
					case AnimationBatchInstructionEndEvent.Reverse:
						// Swapping the endpoints makes each run play back the previous one: start
						// 0 and end 1 runs 1 to 0, then 0 to 1. The swap is kept in the
						// instruction itself.
						object tempValue = instruction.StartValue;
						instruction.StartValue = instruction.EndValue;
						instruction.EndValue = tempValue;

						ExecuteInstruction(target, instruction);
						break;
				}
			}
		}

		public void Dispose()
		{
			lock (this)
			{
				// Animations are cancelled while ParentModule is still set, because
				// EndAllAnimations goes through its Animator.
				EndAllAnimations();
				ParentModule = null;

				if (Instructions != null)
				{
					Instructions.Clear();
					// After this, Execute and EndAllAnimations return at once on the null list.
					Instructions = null;
				}
			}
		}

		#endregion
	}
}
