/*
 * Compares the value of one field with either another control's value or a fixed value, using the
 * operator and data type set on the validator. The server check runs in EvaluateIsValid, which
 * calls the base Compare and then colours the field's background. The same settings are sent to
 * the browser as expando attributes for the client function named by ClientEvaluationFunction.
 * ControlToCompare, Operator and ValueToCompare live in ViewState, so they survive postbacks.
 * ControlPropertiesValid throws when these settings contradict each other.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace ExtendedValidators
{
    [ToolboxData("<{0}:CompareAnimatedValidator runat=\"server\" ErrorMessage=\"CompareAnimatedValidator\"></{0}:CompareAnimatedValidator>")]
    public class CompareAnimatedValidator:BaseAnimatedCompareValidator
    {
        #region String constants
        private const string ATTR_CONTROLTOCOMPARE = "controltocompare";
        private const string ATTR_CONTROLHOOKUP = "controlhookup";
        private const string ATTR_VALUETOCOMPARE = "valuetocompare";
        private const string ATTR_OPERATOR = "operator";
        private const string VAL_EVALUATIONFUNCTION = "CompAV_validate";
        private const string ATTR_VIEWSTATE_CONTROLTOCOMPARE = "ControlToCompare";
        private const string ATTR_VIEWSTATE_OPERATOR = "Operator";
        private const string ATTR_VIEWSTATE_VALUETOCOMPARE = "ValueToCompare";
        #endregion

        #region Abstract Properties
        public override string ClientEvaluationFunction
        {
            get
            {
                // The base AddAttributesToRender writes this name as the evaluationfunction
                // expando, so it must match a function in the included script.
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

                if (this.ControlToCompare.Length > 0)
                {
                    // The server ID is resolved to the rendered client ID, and that one ID is
                    // written under both the compare and the hookup attribute names.
                    string hookupID = base.GetControlRenderID(this.ControlToCompare);

                    AddExpandoAttribute(writer, clientID, ATTR_CONTROLTOCOMPARE, hookupID, false);
                    AddExpandoAttribute(writer, clientID, ATTR_CONTROLHOOKUP, hookupID, false);
                }

                if (this.ValueToCompare.Length > 0)
                {
                    string valueToCompareString = this.ValueToCompare;

                    // The stored value is invariant, so it is parsed invariantly and reformatted
                    // in the current culture. For example, "1.5" with Type Double becomes "1,5"
                    // under a culture that uses a decimal comma.
                    if (this.CultureInvariantValues)
                    {
                        valueToCompareString = ConvertCultureInvariantToCurrentCultureFormat(valueToCompareString, Type);
                    }
                    AddExpandoAttribute(writer, clientID, ATTR_VALUETOCOMPARE, valueToCompareString, false);
                }
                // Equal is the default, so it is omitted; any other operator is written as its
                // enum name, for example "GreaterThanEqual".
                if (this.Operator != ValidationCompareOperator.Equal)
                {
                    AddExpandoAttribute(writer, clientID, ATTR_OPERATOR, PropertyConverter.EnumToString(typeof(ValidationCompareOperator), this.Operator), false);
                }
            }
        }
        #endregion

        #region Methods from BaseValidator
        protected override bool ControlPropertiesValid()
        {
            // When a compare control is set, ValueToCompare is not checked at all. Comparing a
            // control with itself throws, and the ID match ignores case.
            if (this.ControlToCompare.Length > 0)
            {
                this.CheckControlValidationProperty(this.ControlToCompare, ATTR_VIEWSTATE_CONTROLTOCOMPARE);
                if (base.EqualsIgnoreCase(this.ControlToValidate, this.ControlToCompare))
                {
                    throw new HttpException("");
                }
            }
            else if ((this.Operator != ValidationCompareOperator.DataTypeCheck) && !CanConvert(this.ValueToCompare, this.Type, this.CultureInvariantValues))
            {
                throw new HttpException("");
            }

            return base.ControlPropertiesValid();
        }

        protected override bool EvaluateIsValid()
        {
            string currentControlValue = this.GetControlValidationValue(this.ControlToValidate);
            if (currentControlValue.Trim().Length == 0)
            {
                // Empty input returns before ChangeBackgroundColor, so the field is left as it is.
                return true;
            }

            // Dates in down-level rendering are normalised first. Values already in a numeric form
            // such as "12/31/2020" are kept, and any other date text that parses in the current
            // culture becomes its short date string.
            bool convertBeforeParse = ((Type == ValidationDataType.Date) && !base.DetermineRenderUplevel());

            if (convertBeforeParse && !IsInStandardDateFormat(currentControlValue))
            {
                currentControlValue = ConvertToShortDateString(currentControlValue);
            }

            // Only the fixed ValueToCompare is stored invariantly; values read from controls are
            // in the current culture, so their flag stays false.
            bool compareCultureInvariant = false;
            string compareToValue = string.Empty;

            if (this.ControlToCompare.Length > 0)
            {
                compareToValue = this.GetControlValidationValue(this.ControlToCompare);
                if (convertBeforeParse && !IsInStandardDateFormat(compareToValue))
                {
                    compareToValue = ConvertToShortDateString(compareToValue);
                }
            }
            else
            {
                compareToValue = this.ValueToCompare;
                compareCultureInvariant = this.CultureInvariantValues;
            }

            // The field's own value is always parsed in the current culture, which is why false is
            // passed for it.
            bool isValid = Compare(currentControlValue, false, compareToValue, compareCultureInvariant, this.Operator, this.Type);
            base.ChangeBackgroundColor(isValid);

            return isValid;
        }
        #endregion

        #region Properties
        [TypeConverter(typeof(ValidatedControlConverter)), Themeable(false), DefaultValue("")]
        public string ControlToCompare
        {
            get
            {
                object value = this.ViewState[ATTR_VIEWSTATE_CONTROLTOCOMPARE];
                if (value != null)
                {
                    return (string)value;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState[ATTR_VIEWSTATE_CONTROLTOCOMPARE] = value;
            }
        }

        [Themeable(false), DefaultValue(0)]
        public ValidationCompareOperator Operator
        {
            get
            {
                object value = this.ViewState[ATTR_VIEWSTATE_OPERATOR];
                if (value != null)
                {
                    return (ValidationCompareOperator)value;
                }
                return ValidationCompareOperator.Equal;
            }
            set
            {
                // Rejects integers cast to the enum that fall outside its range, for example
                // (ValidationCompareOperator)99.
                if (value < ValidationCompareOperator.Equal || value > ValidationCompareOperator.DataTypeCheck)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                this.ViewState[ATTR_VIEWSTATE_OPERATOR] = value;
            }
        }

        [Themeable(false), DefaultValue("")]
        public string ValueToCompare
        {
            get
            {
                object value = this.ViewState[ATTR_VIEWSTATE_VALUETOCOMPARE];
                if (value != null)
                {
                    return (string)value;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState[ATTR_VIEWSTATE_VALUETOCOMPARE] = value;
            }
        }

        #endregion
    }
}
