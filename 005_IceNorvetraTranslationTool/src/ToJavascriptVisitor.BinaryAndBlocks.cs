/*
 * Turns C# syntax-tree nodes for binary operators, blocks, break, yield and case labels into
 * JavaScript text, appending it to the StringBuilder passed as each visit's data argument. Each
 * visit method writes its own piece and recurses into child nodes through AcceptVisitor with the
 * same builder, so the output order follows the tree walk. Binary operators are mapped, by
 * operator and operand type, onto runtime helpers such as Global.InstanceOf, Global.As and
 * type-specific Equals calls, and otherwise fall back to plain infix text. Blocks and case labels
 * share state with the rest of the visitor through the indent counter and the context object,
 * whose queued instructions, switch depth and yield fields steer what is written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DDW;
using System.Text.RegularExpressions;

namespace Ice.Norvetra.TranslationTool
{
	partial class ToJavascriptVisitor : AbstractVisitor 
	{
		#region Binary Operator Expression
        /// <summary>
        /// Picks one output form per expression by testing the operator and operand types in a
        /// fixed order, so the first matching branch wins. For example, a DateTime != is caught by
        /// its own branch before the generic fallback. Always returns null; the output exists only
        /// in the builder.
        /// </summary>
        public override object VisitBinaryOperatorExpression(DDW.BinaryExpression binaryOperatorExpression, object data)
        {   
            System.Text.StringBuilder sb = (System.Text.StringBuilder)data;

            // An `is` whose left or right operand is itself a binary expression is re-associated
            // first, so that `is` binds only to the operands next to it.
            if (binaryOperatorExpression.Op == DDW.TokenID._is_)
            {

                // Example: `x && y is T` arrives as (x && y) is T. leftRangeMiddle is the && node,
                // its Right y is replaced by (y is T), and visiting the && node emits x &&
                // Global.InstanceOf(y,"T").
                if (binaryOperatorExpression.Left is DDW.BinaryExpression)
                {
                    DDW.BinaryExpression leftRangeOperator = (DDW.BinaryExpression)binaryOperatorExpression.Left;
                    
                    DDW.BinaryExpression leftRangeMiddle = leftRangeOperator;
                    // Walks down the right spine of the left operand to the innermost node, whose
                    // Right operand is the real subject of the `is`.
                    while (leftRangeMiddle.Right is DDW.BinaryExpression)
                    {
                        leftRangeMiddle = (DDW.BinaryExpression)leftRangeMiddle.Right;
                    }

                    DDW.ExpressionNode newRightExpressionForIs = binaryOperatorExpression.Right;
                    DDW.BinaryExpression rightRangeOperator = null;
                    if (binaryOperatorExpression.Right is DDW.BinaryExpression)
                    {
                        rightRangeOperator = (DDW.BinaryExpression)binaryOperatorExpression.Right;

                        // Walks down the left spine of the right operand to find the leftmost
                        // leaf, which is the type the `is` actually tests against.
                        while (rightRangeOperator.Left is DDW.BinaryExpression)
                        {
                            rightRangeOperator = (DDW.BinaryExpression)rightRangeOperator.Left;
                        }

                        newRightExpressionForIs = rightRangeOperator.Left;
                    }
                    var isNewRightExpression = new DDW.BinaryExpression(TokenID._is_, leftRangeMiddle.Right, newRightExpressionForIs);
                    DDW.ExpressionNode leftRangeSubject = leftRangeMiddle.Right;
                    // The tree is changed only for the duration of this visit. Both links are put
                    // back afterwards, so later visits of the same nodes see the original shape.
                    leftRangeMiddle.Right = isNewRightExpression;
                    if (rightRangeOperator != null)
                    {
                        // Grafts the whole left chain under the right chain, so visiting the right
                        // operand emits left chain, rewritten `is`, and rest of the right chain in
                        // one pass.
                        rightRangeOperator.Left = leftRangeOperator;
                        binaryOperatorExpression.Right.AcceptVisitor(this, sb);
                        rightRangeOperator.Left = newRightExpressionForIs;
                    }
                    else
                    {
                        leftRangeOperator.AcceptVisitor(this, sb);
                    }
                    leftRangeMiddle.Right = leftRangeSubject;

                    return null;
                }
                else if (binaryOperatorExpression.Right is DDW.BinaryExpression)
                {
                    // With a plain left operand, `a is T op rest` is rebuilt as new nodes `(a is
                    // T) op rest` and visited. The original nodes are not modified.
                    DDW.BinaryExpression rightExpression = (DDW.BinaryExpression)binaryOperatorExpression.Right;
                    DDW.BinaryExpression newLeft = new DDW.BinaryExpression (DDW.TokenID._is_, binaryOperatorExpression.Left, rightExpression.Left); 
                    DDW.BinaryExpression newExpression = new DDW.BinaryExpression (rightExpression.Op, newLeft, rightExpression.Right);
                    newExpression.AcceptVisitor(this, sb);
                    return null;
                }

                // A resolved type name is reduced to its part after the last dot and mapped
                // through the rules to its web-side name. With no resolved name, the operand's C#
                // source text is used as written.
                string expressionTypeName = binaryOperatorExpression.Right.TypeInfo.TypeName;

                string toType;
                string genericClass = null;

                if (expressionTypeName != null && expressionTypeName != "")
                {
                    string className = expressionTypeName.Substring(expressionTypeName.LastIndexOf('.') + 1);
                    toType = rules.GetWebObjectForClass(className);
                }
                else
                {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    binaryOperatorExpression.Right.ToSource(builder);
                    toType = builder.ToString();
                }

                // A generic name is split into base name and first type argument. For example,
                // "Dictionary<K,V>" gives toType "Dictionary" and genericClass "K".
                if(toType.Contains("<")){
                    genericClass = toType.Substring(toType.IndexOf('<')+1,toType.IndexOf('>')-toType.IndexOf('<')-1);
                    if(genericClass.IndexOf(',') > -1){
                        genericClass = genericClass.Substring(0,genericClass.IndexOf(','));
                    }
                    toType = toType.Substring(0,toType.IndexOf("<"));
                }
                else if(binaryOperatorExpression.Right.TypeInfo.GenericType1 != null){ 
                    genericClass = binaryOperatorExpression.Right.TypeInfo.GenericType1.TypeName;
                    toType = toType.Replace("`1","").Replace("`2","");
                }

                // Emits Global.InstanceOf(subject,"Type") or
                // Global.InstanceOf(subject,"Type","Arg") when a generic argument was found.
                sb.Append("Global.InstanceOf(");
                binaryOperatorExpression.Left.AcceptVisitor(this, sb);
                sb.Append(",\"");
                sb.Append(toType);
                if(genericClass != null){
                    sb.Append("\",\"");
                    sb.Append(genericClass);
                }
                sb.Append("\")");
            }
            else if (binaryOperatorExpression.Op == DDW.TokenID._as_)
            {
                string toType;
                string genericClass = null;
                string expressionTypeName = binaryOperatorExpression.Right.TypeInfo.TypeName;

                if (expressionTypeName != null && expressionTypeName != "")
                {
                    string className = expressionTypeName.Substring(expressionTypeName.LastIndexOf('.') + 1);
                    toType = rules.GetWebObjectForClass(className);

                    // Unlike the `is` branch, the generic argument here is taken from the source
                    // text only when the type name resolved. It is not cut at a comma, and toType
                    // keeps whatever the rules returned.
                    string toSource = base.toSource(binaryOperatorExpression.Right);
                    if(toSource.Contains("<")){
                        genericClass = toSource.Substring(toSource.IndexOf('<')+1,toSource.IndexOf('>')-toSource.IndexOf('<')-1);
                    }
                }
                else
                {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    binaryOperatorExpression.Right.ToSource(builder);
                    toType = builder.ToString();
                }
                
                // Emits Global.As(subject,"Type") with an optional third string holding the
                // generic argument.
                sb.Append("Global.As(");
                binaryOperatorExpression.Left.AcceptVisitor(this, sb);
                sb.Append(",\"");
                sb.Append(toType);
                if(genericClass != null){
                    sb.Append("\",\"");
                    sb.Append(genericClass);
                }
                sb.Append("\")");
            }
            else if (binaryOperatorExpression.Op == DDW.TokenID.Equal && (rules.Inheritance.IsTypeOf(binaryOperatorExpression.Left.TypeInfo.TypeName, "System.Type")
                || (binaryOperatorExpression.Left.TypeInfo.TypeName != null && binaryOperatorExpression.Left.TypeInfo.TypeName.StartsWith("System.") && binaryOperatorExpression.Left.TypeInfo.TypeName.EndsWith(".Type"))))
            {
                // Equality on System.Type values, or on any type named System.*.Type, becomes a
                // call to Type.Equals with both operands instead of ==.
                sb.Append("Type.Equals(");
                binaryOperatorExpression.Left.AcceptVisitor(this, sb);
                sb.Append(",");
                binaryOperatorExpression.Right.AcceptVisitor(this, sb);
                sb.Append(")");

            }
            else if (binaryOperatorExpression.Op == DDW.TokenID.Equal && rules.Inheritance.IsTypeOf(binaryOperatorExpression.Left.TypeInfo.TypeName, "System.Guid"))
            {
                // Guid equality is delegated to the runtime Guid.Equals helper with both operands
                // as arguments.
                sb.Append("Guid.Equals(");
                binaryOperatorExpression.Left.AcceptVisitor(this, sb);
                sb.Append(",");
                binaryOperatorExpression.Right.AcceptVisitor(this, sb);
                sb.Append(")");
            }
            else if (binaryOperatorExpression.Op == DDW.TokenID.Equal && rules.Inheritance.IsTypeOf(binaryOperatorExpression.Left.TypeInfo.TypeName, "Infragistics.Win.UltraWinSchedule.Day"))
            {
                // Equality on this scheduling Day type is written as a method call on the left
                // operand.
                binaryOperatorExpression.Left.AcceptVisitor(this, sb);
                sb.Append(".Equals(");
                binaryOperatorExpression.Right.AcceptVisitor(this, sb);
                sb.Append(")");
            }
            else if (binaryOperatorExpression.Op == DDW.TokenID.Equal && rules.Inheritance.IsTypeOf(binaryOperatorExpression.Left.TypeInfo.TypeName, "System.DateTime"))
            {
                // DateTime == and != become an Equals call on the left operand; != is negated with
                // a leading "!".
                binaryOperatorExpression.Left.AcceptVisitor(this, sb);
                sb.Append(".Equals(");
                binaryOperatorExpression.Right.AcceptVisitor(this, sb);
                sb.Append(")");
            }
            else if (binaryOperatorExpression.Op == DDW.TokenID.NotEqual && rules.Inheritance.IsTypeOf(binaryOperatorExpression.Left.TypeInfo.TypeName, "System.DateTime"))
            {
                sb.Append("!");
                binaryOperatorExpression.Left.AcceptVisitor(this, sb);
                sb.Append(".Equals(");
                binaryOperatorExpression.Right.AcceptVisitor(this, sb);
                sb.Append(")");
            }
            else if (rules.Inheritance.IsTypeOf(binaryOperatorExpression.Left.TypeInfo.TypeName, "System.DateTime") && binaryOperatorExpression.Op == DDW.TokenID.Plus)
            {
                // DateTime + value is written as a GetOffset call on the left date, with the right
                // operand as argument.
                binaryOperatorExpression.Left.AcceptVisitor(this, sb);
                sb.Append(".GetOffset(");
                binaryOperatorExpression.Right.AcceptVisitor(this, sb);
                sb.Append(")");
            }
            else if (rules.Inheritance.IsTypeOf(binaryOperatorExpression.Left.TypeInfo.TypeName, "System.String") &&
                rules.Inheritance.IsTypeOf(binaryOperatorExpression.Right.TypeInfo.TypeName, "System.DateTime") &&
                binaryOperatorExpression.Op == DDW.TokenID.Plus)
            {
                // When a string is concatenated with a DateTime, .toString() is appended to the
                // rendered date so the date is turned into text explicitly.
                binaryOperatorExpression.Left.AcceptVisitor(this, sb);
                sb.Append(" " + DDW.BinaryExpression.stringMap[binaryOperatorExpression.Op] + " ");
                binaryOperatorExpression.Right.AcceptVisitor(this, sb);
                sb.Append(".toString()");
            }
            else if (binaryOperatorExpression.Op == DDW.TokenID.Mod)
            {
                // The C# remainder operator is emitted as a .mod(...) call on the left operand
                // rather than the % operator.
                binaryOperatorExpression.Left.AcceptVisitor(this, sb);
                sb.Append(".mod(");
                binaryOperatorExpression.Right.AcceptVisitor(this, sb);
                sb.Append(")");
            }
            else
            {
                // Both operands are rendered into separate buffers first, so their text can be
                // inspected and rewritten before anything reaches sb.
                System.Text.StringBuilder leftBuilder = new System.Text.StringBuilder();
                binaryOperatorExpression.Left.AcceptVisitor (this, leftBuilder);
                string toSourceLeft = leftBuilder.ToString(); 

                leftBuilder = new System.Text.StringBuilder();
                binaryOperatorExpression.Right.AcceptVisitor (this, leftBuilder);
                string toSourceRight = leftBuilder.ToString(); 

                if((binaryOperatorExpression.Op == DDW.TokenID.Equal || binaryOperatorExpression.Op == DDW.TokenID.NotEqual) &&
                    binaryOperatorExpression.Right is DDW.NullPrimitive && 
                    binaryOperatorExpression.Left.TypeInfo.DeclaringType == "Infragistics.Win.UltraWinGrid.UltraCombo"){
                        // Strips the 12-character ".get_Value()" and substitutes the nullable
                        // getter for comparisons with null. This branch then falls through to the
                        // plain infix output below.
                        if (toSourceLeft.EndsWith(".get_Value()"))
                        {
                            toSourceLeft = toSourceLeft.Substring(0, toSourceLeft.Length - 12) + ".get_NullableValue()";
                        }
                }
                else if((binaryOperatorExpression.Op == DDW.TokenID.Equal || binaryOperatorExpression.Op == DDW.TokenID.NotEqual) && binaryOperatorExpression.Right.TypeInfo.TypeName == "System.DBNull"){
                    // Only a right operand literally written as DBNull or System.DBNull becomes
                    // [!]Global.IsDBNull(left). Other expressions of that type fall through to the
                    // plain output.
                    System.Text.StringBuilder toSource = new System.Text.StringBuilder();
                    binaryOperatorExpression.Right.ToSource(toSource);
                    if(toSource.ToString().StartsWith("System.DBNull") || toSource.ToString().StartsWith("DBNull")){
                        toSourceLeft = (binaryOperatorExpression.Op == DDW.TokenID.NotEqual ? "!" : "") + "Global.IsDBNull(" + toSourceLeft + ")";
                        sb.Append(toSourceLeft);
                        return null;
                    }
                }
                else if((binaryOperatorExpression.Op == DDW.TokenID.Equal || binaryOperatorExpression.Op == DDW.TokenID.NotEqual) &&
                    toSourceLeft.EndsWith(".toString()") &&
                    (toSourceRight == "\"True\"" || toSourceRight == "\"False\""))
                {
                    // Example: left x.toString(), op ==, right "True" gives ((x.toString() ==
                    // "True") || (x == true)). The second part drops the 11-character
                    // ".toString()" suffix so a real boolean also matches.
                    sb.Append("((");
                    sb.Append(toSourceLeft);
                    sb.Append(" " + DDW.BinaryExpression.stringMap[binaryOperatorExpression.Op]+ " ");
                    sb.Append(toSourceRight);
                    
                    sb.Append(") || (");
                            
                    sb.Append(toSourceLeft.Substring(0,toSourceLeft.Length - 11));
                    sb.Append(" " + DDW.BinaryExpression.stringMap[binaryOperatorExpression.Op]+ " ");
                    sb.Append((toSourceRight == "\"True\"" ? "true" : "false"));
                    sb.Append("))");
                    return null;
                }
                else if((binaryOperatorExpression.Op == DDW.TokenID.Equal || binaryOperatorExpression.Op == DDW.TokenID.NotEqual) &&
                     (toSourceRight == "\"True\"" || toSourceRight == "\"False\""))
                {
                    // Split() with no arguments cuts the text written so far at whitespace, so
                    // these are tokens rather than lines. They are scanned from the most recent
                    // token backwards for one containing the left text as a whole word.
                    String[] writtenLines = sb.ToString().Split();
                    for(int i = writtenLines.Length-1;i >= 0; i--){
                        if(Regex.Match(writtenLines[i], @"\b" + toSourceLeft + @"\b", RegexOptions.Singleline).Success){
                            // A matching token that ends in toString() marks the left value as
                            // text. The comparison is then accepted against both the capitalised
                            // and the lower-case string. If no token matches, the plain output
                            // below is used.
                            if(writtenLines[i].EndsWith("toString();") || writtenLines[i].EndsWith("toString()")){
                                sb.Append("(");
                                sb.Append(toSourceLeft);
                                sb.Append(" " + DDW.BinaryExpression.stringMap[binaryOperatorExpression.Op]+ " ");
                                sb.Append(toSourceRight);
                                            
                                sb.Append(") || (");
                                
                                sb.Append(toSourceLeft);
                                sb.Append(" " + DDW.BinaryExpression.stringMap[binaryOperatorExpression.Op]+ " ");
                                sb.Append((toSourceRight == "\"True\"" ? "\"true\"" : "\"false\""));
                                sb.Append(")");
                                
                                return null;
                            }
                        }
                    }
                }
                else if(binaryOperatorExpression.Op == DDW.TokenID.NotEqual && 
                   binaryOperatorExpression.Left.TypeInfo.TypeName == "System.Object" &&
                   toSourceLeft.Contains("SysRowID")){
                    // Inequality on an object value whose text mentions SysRowID is written as a
                    // negated Equals call instead of !=.
                    sb.Append("!");
                    sb.Append(toSourceLeft);
                    sb.Append(".Equals(");
                    sb.Append(toSourceRight);
                    sb.Append(")");
                    return null;
                }
                            
                // Fallback: left text, the operator's text from stringMap with a space on each
                // side, then right text.
                sb.Append(toSourceLeft);
                sb.Append(" " + DDW.BinaryExpression.stringMap[binaryOperatorExpression.Op]+ " ");
                sb.Append(toSourceRight);
            }
            return null;
        }
		#endregion

		#region Block Statement			
        /// <summary>
        /// Writes a block, wrapping its statements with any script queued in context instructions
        /// for block statements. The queued script goes either before or after the statements.
        /// </summary>
        public override object VisitBlockStatement(DDW.BlockStatement blockStatement, object data)
        {
            System.Text.StringBuilder sb =  (System.Text.StringBuilder) data;
            // Entering any block resets the foreach flag on the shared context.
            context.IsForEach = false;

            StringBuilder insertFirst = null;
            StringBuilder insertLast = null;
            // indent is one level higher while the insert buffers are filled and is restored
            // before the opening brace is written.
            indent++;

            // Iterates backwards so removing an entry does not shift the ones still to be visited.
            // As a result, scripts queued later are written before scripts queued earlier.
            for (int i = context.CurrentContextInstructions.Count - 1; i >= 0; i--)
            {
                ContextInstructions contextInstructions = (ContextInstructions)context.CurrentContextInstructions[i];

                if(contextInstructions.StatementType == "BlockStatement"){

                    if(contextInstructions.InsertLocation == "first"){
                        if (insertFirst == null){
                            insertFirst = new StringBuilder();
                        }
                        insertFirst.Append(contextInstructions.ScriptToInsert);
                        newLine(insertFirst);
                    }
                    else if(contextInstructions.InsertLocation == "last"){
                        if (insertLast == null){
                            insertLast = new StringBuilder();
                        }
                        insertLast.Append(contextInstructions.ScriptToInsert);
                        newLine(insertLast);
                    }

                    // Instructions marked AutomaticRemove are consumed by the first block that
                    // uses them. Others stay queued for later blocks.
                    if(contextInstructions.AutomaticRemove){
                        context.CurrentContextInstructions.Remove(contextInstructions);
                    }

                    // Any inserted script forces braces, so the extra statements stay inside the
                    // block body.
                    blockStatement.HasBraces = true;
                }
            }
                
            indent--;
            if(blockStatement.HasBraces){
                sb.Append("{");
                indent++;
                newLine(sb);
            }
            else if (blockStatement.Statements.Count == 1){
                // A brace-less block with a single statement is only tabbed in, so the statement
                // continues on the current line.
                addTab(sb);
            }
            if(insertFirst != null){
                sb.Append(insertFirst);
            }
            if (blockStatement.Statements != null){
                blockStatement.Statements.AcceptVisitor(this, data);
            }
            if (insertLast != null){
                sb.Append(insertLast);
            }
            // Closes the brace at the outer indent level before the trailing line break.
            if(blockStatement.HasBraces){
                indent--;
                newLine(sb);
                sb.Append("}");
            }
            
            newLine(sb);
            return null;
        }
        #endregion

        #region Break Statement
        /// <summary>
        /// Writes only the keyword; the visitor writing the surrounding statements supplies the
        /// line break.
        /// </summary>
        public override object VisitBreakStatement(DDW.BreakStatement breakStatement, object data)
        {
            System.Text.StringBuilder sb = (System.Text.StringBuilder)data;
            sb.Append("break;");
            
            return null;
        }
        #endregion

        #region Yield Statement
        /// <summary>
        /// Yield is emulated with an array named returnArr. yield return pushes the value onto it,
        /// and yield break returns the collected array.
        /// </summary>
        public override object VisitYieldStatement(DDW.YieldStatement yieldStatement, object data)
        {
            System.Text.StringBuilder sb = (System.Text.StringBuilder)data;
            newLine(sb);

            if(yieldStatement.IsReturn){
                sb.Append("returnArr.push(");
                yieldStatement.ReturnValue.AcceptVisitor(this, sb);
                sb.Append(");");
            }
            else if(yieldStatement.IsBreak){
                sb.Append("return returnArr;");
                // Drops the context instructions tied to the pending yield break and clears the
                // reference, so they are not applied again.
                context.RemoveContextInstructions(context.yieldBreakStatement);
                context.yieldBreakStatement = null;
            }
            return null;
        }
        #endregion

        #region Case Statement
        /// <summary>
        /// Writes one case section, either as a JavaScript case label or, for nested switches, as
        /// one branch of an if/else chain. The statements are then wrapped in braces.
        /// </summary>
        public override object VisitCaseLabel(DDW.CaseNode caseLabel, object data) 
        {
            System.Text.StringBuilder sb = (System.Text.StringBuilder)data;

            if (context.SwitchStatementDepth > 1)
            {//convert norvetra switch to if-else; replace break with nothing
                // Every case after the first is chained with "else", so only the first matching
                // branch runs.
                if(context.CurrentCaseIndex > 0){
                    sb.Append("else ");
                }
                else{
                    newLine(sb);
                }
                if (!caseLabel.IsDefaultCase)
                {
                    // Example: with test text x, ranges 1 and 2 and case index 1, this writes else
                    // if(x==1||x==2).
                    sb.Append("if(");
                    string separator = "";
                    for(int i = 0;i < caseLabel.Ranges.Count;i++){
                        sb.Append(separator);
                        sb.Append(context.CurrentSwitchTest);
                        sb.Append("==");
                        caseLabel.Ranges[i].AcceptVisitor(this, sb);
                        separator = "||";
                    }
                    sb.Append(")");
                }
                else{
                    // A default case writes no condition, so it becomes a bare else (or a plain
                    // block if it is first).
                    if(context.CurrentCaseIndex > 0){
                        newLine(sb);
                    }
                }

                int lastStatementIndex = caseLabel.Statements.Count;

                // Only a trailing break is removed, and it is removed from the tree itself. Left
                // in place, it would apply to whatever encloses the if chain.
                if (lastStatementIndex > 0 && caseLabel.Statements[lastStatementIndex - 1] is DDW.BreakStatement)
                {
                    caseLabel.Statements.RemoveAt(lastStatementIndex - 1);
                }
            }
            else
            {
                // Each range gets its own case label on its own line; a default section adds a
                // default: label after them.
                for (int i = 0; i < caseLabel.Ranges.Count; ++i)
                {
                    newLine(sb);
                    sb.Append("case ");
                    caseLabel.Ranges[i].AcceptVisitor(this, sb);
                    sb.Append(":");
                }

                if (caseLabel.IsDefaultCase)
                {
                    newLine(sb);
                    sb.Append("default:");
                }
            }

            newLine(sb);
            sb.Append("{");

            // A body that is a single block statement handles its own indentation, so the extra
            // indent level is added only for other bodies.
            bool statementIsBlock = caseLabel.Statements.Count == 1 && caseLabel.Statements[0] is DDW.BlockStatement;
            if (!statementIsBlock)
            {
                ++indent;
            }

            newLine(sb);
            caseLabel.Statements.AcceptVisitor(this, sb);
            if (!statementIsBlock)
            {
                --indent;
            }

            newLine(sb);
            sb.Append("}");
            newLine(sb);

            return null;
        }
        #endregion
    }
}
