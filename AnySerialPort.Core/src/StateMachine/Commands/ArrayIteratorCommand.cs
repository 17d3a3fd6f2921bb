/*
 * Steps through an array variable one element per execution, for use as an if or while condition.
 * Each call advances currentIndex and binds the element to the optional item variable. When the
 * caller is IfCommand or WhileCommand, it pushes true, or pushes false once the array is
 * exhausted. The array copy and the cursor persist between calls and are reset on exhaustion and
 * on exit.
 */
using System;

namespace AnySerialPort.StateMachine.Commands
{
	[Serializable]
	public sealed class ArrayIteratorCommand : CommandBase
	{
		private string   source;
		private string   item;
		
		[NonSerialized()] private object[] sourceArray;
		[NonSerialized()] private int currentIndex;
		
		/// <summary>
		/// Creates new instance of <seealso cref="ArrayIteratorCommand"/>.
		/// </summary>
		public ArrayIteratorCommand(string source)
		{
			this.source = source;
			currentIndex = -1;
		}
		
		public ArrayIteratorCommand(string source, string item) : this(source)
		{
			this.item = item;
		}

		#region ICommand members
		
		protected override void InnerExecute(object sender, StateMachine sm)
		{
			// Both fields are not serialized, so sourceArray is null after deserialization and
			// this check reloads it. A reset cursor also forces a fresh lookup, so each pass sees
			// the variable's current value.
			if (sourceArray == null || currentIndex == -1)
			{
				object srcVal = sm.Context.Lookup(source);
				
				if (!(srcVal is Array))
					throw new ArgumentOutOfRangeException("source", srcVal, "source must be an array");
				
				sourceArray = new object[(srcVal as Array).Length];
				(srcVal as Array).CopyTo(sourceArray, 0);
				
				currentIndex = -1;
			}
			
			currentIndex++;
			
			// Example: with 2 elements, calls give indexes 0 and 1 with true. The third call gives
			// false and resets to -1, so a fourth call starts again at 0.
			if (currentIndex >= sourceArray.Length)
			{
				if (sender is IfCommand || sender is WhileCommand)
					sm.ReturnTable.Push(new ReturnTableItem(this, false));
				
				currentIndex = -1;
			}
			
			else
			{
				if (item != null)
					sm.Context.Bind(item, sourceArray[currentIndex]);
				if (sender is IfCommand || sender is WhileCommand)
					sm.ReturnTable.Push(new ReturnTableItem(this, true));
			}
		}
		
		protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
		{
			if (item != null)
				writer.Write(string.Format("next({0}, {1})", source, item));
			
			else writer.Write(string.Format("next({0})", source));
		}
		
		protected override void OnExit(object sender, StateMachine sm)
		{
			sourceArray = null;
			currentIndex = -1;
			base.OnExit(sender, sm);
		}
		#endregion
	}
}
