/*
 * Fails a field whose value is blank or whitespace, and colours the control's background to match.
 * On the client, the check is run by the script function RFAV_validate.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace ExtendedValidators
{
    [ToolboxData("<{0}:RequiredFieldAnimatedValidator runat=\"server\" ErrorMessage=\"RequiredFieldAnimatedValidator\"></{0}:RequiredFieldAnimatedValidator>")]
    public class RequiredFieldAnimatedValidator: BaseAnimatedValidator
    {
        #region String constants
        private const string ATTR_INITIALVALUE = "initialvalue";
        private const string VAL_EVALUATIONFUNCTION = "RFAV_validate";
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

        #region Constructor
        public RequiredFieldAnimatedValidator() { }
        #endregion

        #region ClientValidate Methods
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
        }

        #endregion

        #region Methods from BaseValidator
        protected override bool EvaluateIsValid()
        {
            string value = this.GetControlValidationValue(this.ControlToValidate);

            // A null value passes; only a non-null value that trims to empty fails, so "  " fails
            // and " a " passes.
            bool isValid = value == null || !value.Trim().Equals(String.Empty);
            base.ChangeBackgroundColor(isValid);
            
            return isValid;
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (this.RenderUplevel == true)
            {
                // Registered as blank on every uplevel render, which matches the server check:
                // only blank input fails, since no other initial value is compared.
                AddExpandoAttribute(writer, this.ClientID, ATTR_INITIALVALUE, String.Empty, false);
            }
        }

        protected override void  OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }
        #endregion
    }
}
