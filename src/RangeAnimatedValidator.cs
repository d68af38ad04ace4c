using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace ExtendedValidators
{
    /// <summary>
    /// Checks that the value lies between MinimumValue and MaximumValue inclusive, on server and
    /// client.
    /// </summary>
    [ToolboxData("<{0}:RangeAnimatedValidator runat=\"server\" ErrorMessage=\"RangeAnimatedValidator\"></{0}:RangeAnimatedValidator>")]
    public class RangeAnimatedValidator : BaseAnimatedCompareValidator
    {
        #region String constants
        private const string ATTR_INITIALVALUE = "initialvalue";
        private const string ATTR_MAXIMUMVALUE = "maximumvalue";
        private const string ATTR_MINIMUMVALUE = "minimumvalue";
        private const string VAL_EVALUATIONFUNCTION = "RAV_validate";        
        private const string ATTR_VIEWSTATE_MAXIMUMVALUE = "MaximumValue";
        private const string ATTR_VIEWSTATE_MINIMUMVALUE = "MinimumValue";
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
        public RangeAnimatedValidator() { }
        #endregion

        #region ClientValidate Methods

        /// <summary>
        /// Rendering the Control and the error message, if clientvalidation doesn't work.
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
        }

        #endregion

        #region Methods from BaseCompareValidator

        /// <summary>
        /// Validates the user input.
        /// </summary>
        /// <returns></returns>
        protected override bool EvaluateIsValid()
        {
            bool valueControlEmpty = false;
            bool isValid = false;

            string value = GetControlValidationValue(this.ControlToValidate);
            // Whitespace-only input passes, and the field is reset to white; emptiness is left to
            // a required-field validator.
            if (value.Trim().Length == 0)
            {
                //the RequiredFieldValidator will catch the empty text box
                valueControlEmpty = true;
                isValid = true;
            }
            if (!valueControlEmpty)
            {
                //if the ControlToValidate value is not in the standard date format,
                //it is converted to the short date format first.
                if (Type == ValidationDataType.Date && !DetermineRenderUplevel() && !IsInStandardDateFormat(value))
                {
                    value = ConvertToShortDateString(value);
                }

                // Both bounds are inclusive, and the input value is always parsed in the current
                // culture.
                isValid = Compare(value, false, MinimumValue, CultureInvariantValues,
                        ValidationCompareOperator.GreaterThanEqual, Type)
                    && Compare(value, false, MaximumValue, CultureInvariantValues,
                        ValidationCompareOperator.LessThanEqual, Type);
            }

            base.ChangeBackgroundColor(isValid);

            return isValid;
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (this.RenderUplevel == true)
            {
                string clientID = this.ClientID;
                string maximumValue = MaximumValue;
                string minimumValue = MinimumValue;

                // Invariant bounds are converted to the current culture so that the client
                // compares them in the same format as the user's input.
                if (CultureInvariantValues)
                {
                    maximumValue = ConvertCultureInvariantToCurrentCultureFormat(maximumValue, Type);
                    minimumValue = ConvertCultureInvariantToCurrentCultureFormat(minimumValue, Type);
                }

                AddExpandoAttribute(writer, clientID, ATTR_MAXIMUMVALUE, maximumValue, false);
                AddExpandoAttribute(writer, clientID, ATTR_MINIMUMVALUE, minimumValue, false);
            }
        }

        /// <summary>
        /// Validating the MaximumValue and the MinimumValue to each other, to make sure that
        /// the Minimum value is smaller than the Maximum one.
        /// </summary>
        /// <returns></returns>
        protected override bool ControlPropertiesValid()
        {
            // Throws at render or validate time if the bounds are mis-typed or reversed, before
            // the base property check runs.
            ValidateValues();
            return base.ControlPropertiesValid();
        }

        /// <summary>
        /// Validating the MaximumValue and the MinimumValue to each other, to make sure that
        /// the Minimum Value is smaller than the Maximum one.
        /// </summary>
        private void ValidateValues()
        {
            string maximumValue = this.MaximumValue;
            if (!CanConvert(maximumValue, Type, CultureInvariantValues))
            {
                throw new HttpException("Values are from incorrect types.");
            }

            string minimumValue = this.MinimumValue;
            if (!CanConvert(minimumValue, Type, CultureInvariantValues))
            {
                throw new HttpException("Values are from incorrect types.");
            }

            // Equal bounds are allowed; only a minimum above the maximum throws.
            if (Compare(minimumValue, CultureInvariantValues, maximumValue, CultureInvariantValues,
                ValidationCompareOperator.GreaterThan, Type))
            {
                throw new HttpException("lalalala");
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        #endregion

        #region Properties     
        /// <summary>
        /// Value that the value in the ControlToValidate should be smaller or equal to.
        /// </summary>
        [Themeable(false), DefaultValue("")]
        public string MaximumValue
        {
            get
            {
                // Make MaximumValue round-trip in ViewState
                object value = this.ViewState[ATTR_VIEWSTATE_MAXIMUMVALUE];
                // An unset bound reads as an empty string, which must still convert to the chosen
                // Type or ValidateValues throws.
                if (value != null)
                {
                    return (string)value;
                }

                return String.Empty;
            }
            set
            {
                this.ViewState[ATTR_VIEWSTATE_MAXIMUMVALUE] = value;
            }
        }

        /// <summary>
        /// Value that the value in the ControlToValidate should be bigger or equal to.
        /// </summary>
        [Themeable(false), DefaultValue("")]
        public string MinimumValue
        {
            get
            {
                // Make MinimumValue round-trip in ViewState
                object value = this.ViewState[ATTR_VIEWSTATE_MINIMUMVALUE];
                if (value != null)
                {
                    return (string)value;
                }

                return String.Empty;
            }
            set
            {
                this.ViewState[ATTR_VIEWSTATE_MINIMUMVALUE] = value;
            }
        }
        #endregion
    }
}
