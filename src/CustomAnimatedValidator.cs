using System;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace ExtendedValidators
{
    /// <summary>
    /// Runs the ServerValidate handlers on the server and optionally a named client function; an
    /// empty field is skipped unless ValidateEmptyText is set.
    /// </summary>
    [ToolboxData("<{0}:CustomAnimatedValidator runat=\"server\" ErrorMessage=\"CustomAnimatedValidator\"></{0}:CustomAnimatedValidator>")]
    [DefaultEvent("ServerValidate")]
    public class CustomAnimatedValidator : BaseAnimatedValidator
    {
        #region String constants
        private const string ATTR_CLIENTVALIDATIONFUNCTION = "clientvalidationfunction";
        private const string ATTR_VALIDATEEMPTYTEXT = "validateemptytext";
        private const string ATTR_VIEWSTATE_CLIENTVALIDATIONFUNCTION = "ClientValidationFunction";
        private const string ATTR_VIEWSTATE_VALIDATEEMPTYTEXT = "ValidateEmptyText";
        private const string VAL_EVALUATIONFUNCTION = "CustAV_validate";
        #endregion

        #region Constructor
        public CustomAnimatedValidator() { }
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

        /// <summary>
        /// Adds the specific CustomAnimatedValidator-Attributes to the control.
        /// </summary>
        /// <param name="writer"></param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);

            if (RenderUplevel == true)
            {
                string clientID = this.ClientID;

                // Without a client function name, neither it nor the empty-text flag is sent to
                // the client.
                if (ClientValidationFunction.Length > 0)
                {
                    // if a client validation function is set, render the client property
                    AddExpandoAttribute(writer, clientID, ATTR_CLIENTVALIDATIONFUNCTION, ClientValidationFunction, false);
                    if (ValidateEmptyText == true)
                        AddExpandoAttribute(writer, clientID, ATTR_VALIDATEEMPTYTEXT, "true", false);
                }
            }
        }

        #endregion

        #region Methods from BaseValidator

        /// <summary>
        /// Checks whether the validation property has been set.
        /// </summary>
        /// <returns>true</returns>
        protected override bool ControlPropertiesValid()
        {
            string controlToValidate = ControlToValidate;
            // An empty ControlToValidate is allowed and skips the check, and validation then runs
            // handlers with an empty value.
            if (controlToValidate.Length > 0)
            {
                // So that authors can block validation by setting ControlToValidate
                //= "" in code behind.
                this.CheckControlValidationProperty(controlToValidate, "ControlToValidate");
            }

            // Always true; the base check, which would demand a ControlToValidate, is not called.
            return true;
        }

        /// <summary>
        /// Evaluates, if the field validation successfully validated.
        /// </summary>
        /// <returns></returns>
        protected override bool EvaluateIsValid()
        {
            bool valueControlEmpty = false;
            bool isValid = false;
            string value = string.Empty;
            string controlToValidate = ControlToValidate;
            if (controlToValidate.Length > 0)
            {
                value = GetControlValidationValue(controlToValidate);
                // treat WhiteSpace as empty
                if (value == null || value.Trim().Length == 0)
                {
                    // Empty or whitespace input passes without raising ServerValidate unless
                    // ValidateEmptyText is true; then the handlers get the untrimmed value.
                    if (this.ValidateEmptyText == false)
                    {
                        // if ValidateEmptyText means do not validate empty text, then only validate 
                        //the controltovalidate
                        //the RequiredFieldValidator will "catch" the empty text box
                        valueControlEmpty = true;
                        isValid = true;
                    }
                }
            }
            // if the value is not empty, then validate
            if (valueControlEmpty == false)
            {
                isValid = OnServerValidate(value);
                
            }

            base.ChangeBackgroundColor(isValid);

            return isValid;
        }

        #endregion

        #region custom events
        /// <summary>
        /// A static key for the Events list, shared by all instances, so handlers are stored per
        /// control without a separate delegate field.
        /// </summary>
        private static readonly object EventServerValidate = new object();

        /// <summary>
        /// Occurs when the data is validated. The developer needs to write the code.
        /// </summary>
        public event ServerValidateEventHandler ServerValidate
        {
            add
            {
                this.Events.AddHandler(EventServerValidate, value);
            }
            remove
            {
                this.Events.RemoveHandler(EventServerValidate, value);
            }
        }

        /// <summary>
        /// Raises the ServerValidate event and returns its result.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected virtual bool OnServerValidate(string value)
        {
                ServerValidateEventArgs e = new ServerValidateEventArgs(value, true);
                ServerValidateEventHandler handler = 
                    (ServerValidateEventHandler)this.Events[EventServerValidate];
                if (handler != null)
                {
                    handler(this, e);
                    // With several handlers attached, they share one args object, so the last
                    // handler's IsValid decides.
                    return e.IsValid;
                }
                // With no handler attached, validation passes.
                return true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The function wanted to be used by the custom validator.
        /// </summary>
        [Themeable(false), DefaultValue("")]
        public string ClientValidationFunction
        {
            get
            {
                object value = this.ViewState[ATTR_VIEWSTATE_CLIENTVALIDATIONFUNCTION];
                if (value != null)
                {
                    return (string)value;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState[ATTR_VIEWSTATE_CLIENTVALIDATIONFUNCTION] = value;
            }
        }

        /// <summary>
        /// Should we validate a validator if it has an emtpy string?
        /// </summary>
        [Themeable(false), DefaultValue(false)]
        public bool ValidateEmptyText
        {
            get
            {
                object value = this.ViewState[ATTR_VIEWSTATE_VALIDATEEMPTYTEXT];
                if (value != null)
                {
                    // Stored as a boxed bool in ViewState; unset means false.
                    return (bool)value;
                }
                return false;
            }
            set
            {
                this.ViewState[ATTR_VIEWSTATE_VALIDATEEMPTYTEXT] = value;
            }
        }
        #endregion
    }
}
