/*
 * Collects into the ContextManager passed as data the assignments and calls from component setup
 * code that later steps need. These are assignments of sessions, data objects, image lists,
 * delegates and several event handler types; DataTable and DataColumn name settings; properties
 * declared on combo types; and tree assignments on tree panels. AddRange calls on DataTable and
 * DataColumn collections are also kept. Each tree assignment registers an entry in
 * InitComponentIDs whose value a later string assignment to that member's Name fills, so the tree
 * assignment must be visited first. Children are still walked through the base visitor after each
 * check.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DDW;

namespace Ice.Norvetra.TranslationTool
{
	class InitializeComponentVisitor : DDW.AbstractVisitor
	{
		private InheritanceManager inheritance;

		public InitializeComponentVisitor(InheritanceManager inheritance)
		{
			this.inheritance = inheritance;
		}

		public override object VisitAssignmentExpression(AssignmentExpression assignmentExpression, object data)
		{
			// data must be the ContextManager gathering results; the base calls pass the same
			// object to every nested visit.
			ContextManager context = (ContextManager)data;
			string expressionLeftMemberName = String.Empty;
			// The member name is read only for property targets written as a.b and stays empty
			// otherwise, so the TableName, ColumnName and Caption checks match only such writes.
			if (assignmentExpression.Variable is MemberAccessExpression && assignmentExpression.Variable.TypeInfo.IsProperty)
			{
				expressionLeftMemberName = ((IdentifierExpression)((MemberAccessExpression)assignmentExpression.Variable).Right).Identifier;
			}
			// expressionRightType holds the target's type; for example this.dataTable1 = new
			// DataTable() is kept because the target is a DataTable.
			string expressionRightType = assignmentExpression.Variable.TypeInfo.TypeName;
			string expressionLeftParentType = assignmentExpression.Variable.TypeInfo.DeclaringType;
			if (inheritance.IsTypeOf(expressionRightType, "Ice.Core.Session") ||
				inheritance.IsTypeOf(expressionRightType, "Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler") ||
				inheritance.IsTypeOf(expressionRightType, "Infragistics.Win.UltraWinToolbars.BeforeToolDropdownEventHandler") ||
				inheritance.IsTypeOf(expressionRightType, "Infragistics.Win.UltraWinToolbars.ToolClickEventHandler") ||
				inheritance.IsTypeOf(expressionRightType, "System.ComponentModel.CancelEventHandler") ||
				inheritance.IsTypeOf(expressionRightType, "System.Data.DataColumn") ||
				inheritance.IsTypeOf(expressionRightType, "System.Data.DataSet") ||
				inheritance.IsTypeOf(expressionRightType, "System.Data.DataTable") ||
				inheritance.IsTypeOf(expressionRightType, "System.EventHandler") ||
				inheritance.IsTypeOf(expressionRightType, "System.Windows.Forms.ImageList") || 
				inheritance.IsTypeOf(expressionRightType, "System.Delegate") || //covers EventHandler (since Event)
				(expressionLeftParentType == "System.Data.DataTable" && expressionLeftMemberName == "TableName") ||
				(expressionLeftParentType == "System.Data.DataColumn" && (expressionLeftMemberName == "ColumnName" || expressionLeftMemberName == "Caption"))
				)
			{
				context.InitializeComponentAssignments.Add(assignmentExpression);
			}
			if (assignmentExpression.Variable is MemberAccessExpression)
			{
				MemberAccessExpression maEx = (MemberAccessExpression)assignmentExpression.Variable;
				// Needs a resolved type on the object part. Example: a Filter property set on an
				// Ice.UI.Controls.Combos type but declared on a base control is not kept.
				if (maEx.Left != null && maEx.Left.TypeInfo.TypeName != null)
				{
					// Combo properties are kept only when they are declared on the combo type
					// itself. LormevexUltraCombo keeps only DataSource.
					if (((maEx.Left.TypeInfo.TypeName.StartsWith("Ice.UI.Controls.Combos") ||
						maEx.Left.TypeInfo.TypeName.StartsWith("Ice.Lib.FWCombos") ||
						maEx.Left.TypeInfo.TypeName.StartsWith("Erp.UI.Controls.Combos")) &&
						maEx.Right.TypeInfo != null && maEx.Right.TypeInfo.DeclaringType == maEx.Left.TypeInfo.TypeName) ||
						(maEx.Left.TypeInfo.TypeName.StartsWith("Ice.Lib.Framework.LormevexUltraCombo") &&
						maEx.Right.TypeInfo != null && maEx.Right.TypeInfo.DeclaringType == maEx.Left.TypeInfo.TypeName &&
						expressionLeftMemberName == "DataSource"))
					{
						context.InitializeComponentAssignments.Add(assignmentExpression);
					}

					// Any type ending in TreePanel with a member whose type ends in Tree
					// qualifies; the member's source text, such as "this.treePanel1.Tree", becomes
					// the key with an empty ID.
					if (maEx.Left.TypeInfo.TypeName.EndsWith("TreePanel") && maEx.Right != null &&
						maEx.Right.TypeInfo.TypeName.EndsWith("Tree"))
					{ // Add this as well, so we can create a "pm.treeVariableName = new TreeHandler(pm.treeDefinition)"
						context.InitializeComponentAssignments.Add(assignmentExpression);
						context.InitComponentIDs.Add(toSource(maEx), string.Empty);
					}
					MemberAccessExpression leftMaEx = maEx.Left as MemberAccessExpression;
					IdentifierExpression rightRef = maEx.Right as IdentifierExpression;
					StringPrimitive rightValue = assignmentExpression.RightSide as StringPrimitive;
					// Fills the ID once: for this.treePanel1.Tree.Name = "tree1", the key
					// this.treePanel1.Tree must already hold an empty value and the right side
					// must be a string literal.
					if (leftMaEx != null && rightRef != null && rightRef.Identifier == "Name" && context.InitComponentIDs.ContainsKey(toSource(leftMaEx)) &&
					   context.InitComponentIDs[toSource(leftMaEx)] == string.Empty && rightValue != null)
					{
						context.InitComponentIDs[toSource(leftMaEx)] = rightValue.Value; 
					}

				}
			}
			return base.VisitAssignmentExpression(assignmentExpression, data);
		}

		public override object VisitInvocationExpression(InvocationExpression invocationExpression, object data)
		{
			ContextManager context = (ContextManager)data;
			if (invocationExpression.LeftSide is MemberAccessExpression)
			{ // Probably row.ColName1.DataType.AddRange({"A", "B", "C", "D"}); or booksDataSet.Tables.AddRange()
				MemberAccessExpression methodCall = (MemberAccessExpression)invocationExpression.LeftSide;
				// The called member's FullMethodName decides; only the two AddRange methods are
				// kept, and their arguments are still walked by the base call.
				string typeName = methodCall.Right.TypeInfo.FullMethodName;
				if (!string.IsNullOrEmpty(typeName))
					if (typeName == "System.Data.DataColumnCollection.AddRange" || 
						typeName == "System.Data.DataTableCollection.AddRange")
				{
					context.InitializeComponentAssignments.Add(invocationExpression);
				}
			}
			return base.VisitInvocationExpression(invocationExpression, data);
		}
	}
}
