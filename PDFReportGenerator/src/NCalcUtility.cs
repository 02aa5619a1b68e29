/*
 * Evaluates an NCalc expression string, with optional named double parameters, and returns the
 * result as a double. GetKeyedValue uses it to turn layout keys such as CenterX into page
 * coordinates.
 */
using NCalc;
using System.Collections.Generic;

namespace PDFReportGenerator
{
    public static class NCalcUtility
    {
        /// <summary>
        /// For example, GetKeyedValue passes "Bottom-36" with Bottom bound to page height minus
        /// rect height, so the result is that value minus 36.
        /// </summary>
        public static double EvaluateExpression(string exp, Dictionary<string, double> parameters = null)
        {
            Expression expression = new Expression(exp);
            if (parameters != null)
            {
                foreach (string key in parameters.Keys)
                {
                    expression.Parameters[key] = parameters[key];
                }
            }
            expression.EvaluateFunction += NCalcExtensionFunctions;
            // NCalc returns whole-number expressions as integers, so the result is converted.
            return System.Convert.ToDouble(expression.Evaluate());
        }

        private static void NCalcExtensionFunctions(string name, FunctionArgs functionArgs)
        {
            return;
        }
    }
}
