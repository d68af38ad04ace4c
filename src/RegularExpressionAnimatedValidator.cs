/*
 * Checks a field against a regular expression on the server and sends the same expression to the
 * browser for client checking. The setter compiles the pattern before storing it in ViewState, so
 * a bad pattern fails when it is assigned rather than on each postback. After each non-empty check
 * the background colour of the validated control is updated.
 */
using System;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;

namespace ExtendedValidators
{
    /// <summary>
    /// Passes only when the regex matches the whole untrimmed input, from index 0 to the end;
    /// empty input passes.
    /// </summary>
    [ToolboxData("<{0}:RegularExpressionAnimatedValidator runat=\"server\" ErrorMessage=\"RegularExpressionAnimatedValidator\"></{0}:RegularExpressionAnimatedValidator>")]
    public class RegularExpressionAnimatedValidator : BaseAnimatedValidator
    {
        #region String constants
        private const string VAL_EVALUATIONFUNCTION = "REV_validate";
        private const string ATTR_VALIDATIONEXPRESSION = "validationexpression";
        #endregion

        #region Abstract Properties
        public override string ClientEvaluationFunction
        {
            get
            {
                return VAL_EVALUATIONFUNCTION;
            }
        }
        #endregion

        #region ClientValidate Methods
                        
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (this.RenderUplevel == true)
            {
                string clientID = this.ClientID;

                if (this.ValidationExpression.Length > 0)
                {
                    // This is the only expando in these validators written with encoding on,
                    // because a pattern can hold quotes and backslashes.
                    AddExpandoAttribute(writer, clientID, ATTR_VALIDATIONEXPRESSION, this.ValidationExpression, true);
                }
            }
        }
        #endregion

        #region Methods from BaseValidator
        protected override bool EvaluateIsValid()
        {
            bool isValid = false;
            bool valueControlEmpty = false;

            string controlValue = GetControlValidationValue(this.ControlToValidate);
            // treat WhiteSpace as empty
            if (controlValue == null || controlValue.Trim().Length == 0)
            {
                //the RequiredFieldValidator will "catch" the empty text box
                valueControlEmpty = true;
                isValid = true;
            }
            if (!valueControlEmpty)
            {
                // have control value
                try
                {
                    Match match = Regex.Match(controlValue, ValidationExpression);
                    // A partial match fails. For example, the pattern \d+ on "12a" matches "12" at
                    // index 0 with length 2, which is not the input length of 3.
                    isValid = (match.Success && (match.Index == 0) && (match.Length == controlValue.Length));
                }
                catch
                {
                    // Any exception while matching counts as a pass, so the field is not marked
                    // invalid.
                    isValid = true;
                }
            }

            base.ChangeBackgroundColor(isValid);

            return isValid;

        }

        #endregion

        #region Properties
        [Themeable(false), DefaultValue(""),
            Editor("System.Web.UI.Design.WebControls.RegexTypeEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        public string ValidationExpression
        {
            get
            {
                object value = this.ViewState["ValidationExpression"];
                if (value != null)
                {
                    return (string)value;
                }
                return string.Empty;
            }
            set
            {
                try
                {
                    // Matching against an empty string forces the pattern to compile. If it
                    // throws, HttpException is raised and ViewState keeps the previous value.
                    Regex.IsMatch(string.Empty, value);
                }
                catch (Exception )
                {
                    throw new HttpException("");
                }
                this.ViewState["ValidationExpression"] = value;
            }
        }
        #endregion
    }
}
