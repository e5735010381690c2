/*
 * Keeps a bounded list of undo steps with a pointer to the current one, and restores earlier or
 * later document states by deserializing binary snapshots of the whole model. The constructor
 * stores the starting model as step 0. Push discards any steps beyond the pointer before
 * appending. Undo and Redo move the pointer one step and replace both the caller's model and the
 * static current model and structure. Every pointer change goes through StepPointer, which
 * recomputes the undo and redo flags and notifies listeners only when a flag actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;

namespace LiniaModel
{
    /// <summary>
    /// Manages de undo acions and history steps for the document.
    /// It remembers every change made in the document and provides methods for going backwards or 
    /// forward in the history steps.
    /// </summary>
    public class UndoManager
    {
        // Variables

        public List<UndoStep> Steps;
        /// <summary>
        /// Starts at -1 with both flags false; the constructor moves it to 0.
        /// </summary>
        int _StepPointer = -1;

        private bool _UndoEnabled;
        private bool _RedoEnabled;

        public EnabledChangedDelegate UndoEnabled_Changed;
        public EnabledChangedDelegate RedoEnabled_Changed;

        public delegate void EnabledChangedDelegate(bool NewValue);

        // Constructor
        public UndoManager(Model Target)
        {
            Steps = new List<UndoStep>();
            // The whole model is serialized, so it and everything it references must be
            // serializable or Serialize throws.
            MemoryStream StepSave = new MemoryStream();
            BinaryFormatter bformatter = new BinaryFormatter();
            
            // Identify document model when new
            bformatter.Serialize(StepSave, Target);
            Operation Step = new Operation(OperationKind.NewModel, StepSave);
            Steps.Add(new UndoStep("Insert Member", new List<Operation>(){Step}));


            // With one step, pointer 0 gives UndoEnabled false and RedoEnabled false, because 0 is
            // not less than 1 - 1.
            StepPointer = 0;
        }

        // Methods

        //Undo: restore previous step
        public void Undo(ref Model Target)
        {
            // Acts only on Undefined operations of the current step, reading the snapshot stored
            // in the first operation of the previous step, which must be a MemoryStream.
            if (UndoEnabled)
            {
                foreach (var item in Steps[StepPointer].Operations)
                {
                    switch (item.Kind)
	                {
                        case OperationKind.Undefined:
                            BinaryFormatter formatter = new BinaryFormatter();
                            MemoryStream model = (MemoryStream)Steps[StepPointer - 1].Operations[0].Involved;
                            // The position is reset because an earlier Serialize or Deserialize
                            // leaves the stream at its end.
                            model.Position = 0;
                            Target = (Model)formatter.Deserialize(model);
                            // The statics are updated as well as the ref argument, so code reading
                            // Model.CurModel or Structure.CurStructure sees the restored model.
                            Model.CurModel = Target;
                            Structure.CurStructure = Target.Struct;
                            StepPointer--;
                            break;
                        case OperationKind.NewNode:

                            break;
                        case OperationKind.ModifyNode:

                            break;
                        case OperationKind.DeleteNode:

                            break;
                        case OperationKind.NewMember:

                            break;
                        case OperationKind.ModifyMember:

                            break;
                        case OperationKind.DeleteMember:

                            break;
		                default:
                            break;
	                }
                }
            }
        }

        public void Redo(ref Model Target)
        {
            if (RedoEnabled)
            {
                // Unlike Undo, the snapshot comes from the operation being replayed in the next
                // step itself.
                foreach (var item in Steps[StepPointer + 1].Operations)
                {
                    switch (item.Kind)
                    {
                        case OperationKind.Undefined:
                            BinaryFormatter formatter = new BinaryFormatter();
                            MemoryStream model = (MemoryStream)item.Involved;
                            model.Position = 0;
                            Target = (Model)formatter.Deserialize(model);
                            Model.CurModel = Target;
                            Structure.CurStructure = Target.Struct;
                            StepPointer++;
                            break;
                        case OperationKind.NewNode:

                            break;
                        case OperationKind.ModifyNode:

                            break;
                        case OperationKind.DeleteNode:

                            break;
                        case OperationKind.NewMember:

                            break;
                        case OperationKind.ModifyMember:

                            break;
                        case OperationKind.DeleteMember:

                            break;
                        default:
                            break;
                    }
                }
            }
        }

        // Push a new step.
        public void Push(UndoStep Step)
        {
            // Drops every step after the pointer, so redo history is lost once a new step is
            // pushed. For example, with 6 steps and pointer 3, RemoveRange(4, 2) removes steps 4
            // and 5, the new step becomes index 4 and the pointer moves to 4.
            Steps.RemoveRange(StepPointer + 1, Steps.Count() - StepPointer - 1);
            Steps.Add(Step);
            // At most 11 steps are kept: the twelfth push removes index 0, which can be the
            // initial snapshot, and leaves the pointer at 10.
            if (Steps.Count() > 11)
            {
                Steps.RemoveAt(0);
            }
            StepPointer = Steps.Count() - 1;
        }

        // Properties

        public int StepPointer
        {
            get { return _StepPointer; }
            set 
            {
                // The flags are computed from Steps.Count, so Steps must already exist before the
                // first assignment.
                UndoEnabled = value > 0;
                RedoEnabled = value < Steps.Count() - 1;
                _StepPointer = value; 
            }
        }

        public bool UndoEnabled
        {
            get { return _UndoEnabled; }
            set 
            { 
                // Listeners are called only on a real change, and they receive the new value.
                if (value != _UndoEnabled)
	            { 
                    _UndoEnabled = value;
                    if (UndoEnabled_Changed != null) UndoEnabled_Changed(value);
	            }
            }
        }

        public bool RedoEnabled
        {
            get { return _RedoEnabled; }
            set 
            { 
                if (value != _RedoEnabled)
	            { 
                    _RedoEnabled = value;
                    if (RedoEnabled_Changed != null) RedoEnabled_Changed(value);
	            }
            }
        }
    }

    ///<summary>
    /// Represents a document step held by an UndoManager instance.
    ///</summary>
    public class UndoStep
    {
        public string Description;
        public List<Operation> Operations;

        public UndoStep(string description, List<Operation> operations)
        {
            Description = description;
            Operations = operations;
        }
    }

    /// <summary>
    /// Represents an operation made within the document. One or more operations can form a step.
    /// </summary>
    public class Operation
    {
        public OperationKind Kind;
        public Object Involved;

        public Operation(OperationKind aKind, Object AnInvolvedItem)
        {
            Kind = aKind;
            Involved = AnInvolvedItem;
        }
    }

}
