/*
 * Reads one element of an array variable for an assignment. It looks up the named variable in the
 * state machine context, copies it into an object array, evaluates the index expression as an int
 * and pushes that element onto the return table. Other senders get nothing pushed. The code form
 * is itemat(source, index).
 */
using System;

namespace AnySerialPort.StateMachine.Commands
{
	[Serializable]
	public sealed class ArrayIndexerCommand : CommandBase
	{
		private string   source;
		private TypedExpression index;
		
		[NonSerialized()] private object[] sourceArray;
		
		/// <summary>
		/// Creates new instance of <seealso cref="ArrayIndexerCommand"/>.
		/// </summary>
		/// <param name="source">Source array.</param>
		/// <param name="index">Index of item in array.</param>
		public ArrayIndexerCommand(string source, object index)
		{
			this.source = source;
			this.index = new TypedExpression(index);
		}

		#region ICommand members
		
		protected override void InnerExecute(object sender, StateMachine sm)
		{
			if (!(sender is AssignVariableCommand))
				return;
			
			object srcVal = sm.Context.Lookup(source);
			
			// Any value that is not an array, including null, throws ArgumentOutOfRangeException.
			if (!(srcVal is Array))
				throw new ArgumentOutOfRangeException("source", srcVal, "source must be an array");
			
			sourceArray = new object[(srcVal as Array).Length];
			(srcVal as Array).CopyTo(sourceArray, 0);
			
			// An index outside the array throws IndexOutOfRangeException at this access.
			sm.ReturnTable.Push(new ReturnTableItem(this, sourceArray[index.ConvertValue<int>(sm.Context)]));
		}
		
		protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
		{
			writer.Write(string.Format("itemat({0}, {1})", source, index));
		}
		
		protected override void OnExit(object sender, StateMachine sm)
		{
			// The copy is released on exit so it is not kept between runs.
			sourceArray = null;
			base.OnExit(sender, sm);
		}
		
		#endregion
	}
}
