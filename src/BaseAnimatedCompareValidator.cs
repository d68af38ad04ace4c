using System;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.UI;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Globalization;

namespace ExtendedValidators
{
    /// <summary>
    /// Base for the validators that compare typed values (range, compare); it adds the bubble and
    /// tint settings as client expando attributes on top of BaseCompareValidator.
    /// </summary>
    public abstract class BaseAnimatedCompareValidator : BaseCompareValidator
    {
        #region String constants
        protected const string ATTR_EVALUATIONFUNCTION = "evaluationfunction";
        protected const string ATTR_INVALIDCOLOR = "invalidColor";
        protected const string ATTR_ALERTSIGN = "alertSign";
        protected const string ATTR_ICONCLOSE = "iconClose";
        protected const string ATTR_BUBBLENAME = "bubbleName";
        protected const string ATTR_CLIENTID = "clientId";
        protected const string ATTR_JSCODENAME = "AnimatedValidatorJS";
        protected const string VAL_ALERTSIGN = "ExtendedValidators.images.alert-small.gif";
        protected const string VAL_ICONCLOSE = "ExtendedValidators.images.closeIcon.gif";
        protected const string VAL_BUBBLENAME = "bubble_";
        protected const string VAL_JSCODENAME = "ExtendedValidators.AnimatedValidator.js";
        #endregion
        #region Fields
        /// <summary>
        /// Color.Empty means no tint: the invalid color is neither sent to the client nor applied
        /// on the server.
        /// </summary>
        protected Color _invalidColor;
        protected string _alertSign;
        protected string _iconClose;
        /// <summary>
        /// When false, none of the bubble attributes (alert image, close icon, bubble name) are
        /// registered for the client.
        /// </summary>
        protected bool _insertBubble;
        #endregion
    
        #region Abstract Properties
        public abstract string ClientEvaluationFunction { get; }
        #endregion

        #region Properties

        [Themeable(false), DefaultValue("")]
        public Color InvalidColor
        {
            get
            {
                return _invalidColor;
            }
            set
            {
                _invalidColor = value;
            }
        }

        [Themeable(false), DefaultValue("")]
        public string AlertSignImage
        {
            get
            {
                return _alertSign;
            }
            set
            {
                _alertSign = value;
            }
        }

        [Themeable(false), DefaultValue("")]
        public string IconCloseImage
        {
            get
            {
                return _iconClose;
            }
            set
            {
                _iconClose = value;
            }
        }

        [Themeable(false), DefaultValue("")]
        public bool InsertBubble
        {
            get
            {
                return _insertBubble;
            }
            set
            {
                _insertBubble = value;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Defaults: no tint, the embedded images for the bubble, bubble on, black text.
        /// </summary>
        public BaseAnimatedCompareValidator()
        {
            this.InvalidColor = Color.Empty;
            this._alertSign = null;
            this._iconClose = null;
            this._insertBubble = true;
            this.ForeColor = Color.Black;
        }
        #endregion

        #region Methods

        #region ClientValidate Methods

        /// <summary>
        /// Renders the validator, and the message as a plain span when client script is off.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            // The plain span below is only written when client script is off, and only when the
            // base span does not already show the message, so the message never appears twice.
            base.Render(writer);

            if (!EnableClientScript)
            {
                //so it doesn't get rendered when there is client validation activated.
                if (!IsValid && (this.Display == ValidatorDisplay.None || this.Text.Length > 0))
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Span);
                    writer.Write(this.ErrorMessage);
                    writer.RenderEndTag();
                }
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (this.RenderUplevel == true)
            {
                // The client script reads these per-validator settings as expandos keyed by
                // ClientID, so the names must match what AnimatedValidator.js expects.
                AddExpandoAttribute(writer, this.ClientID, ATTR_CLIENTID, this.ClientID, false);
                AddExpandoAttribute(writer, this.ClientID, ATTR_EVALUATIONFUNCTION, ClientEvaluationFunction, false);

                if (_invalidColor != Color.Empty)
                {
                    AddExpandoAttribute(writer, this.ClientID, ATTR_INVALIDCOLOR, ColorTranslator.ToHtml(this._invalidColor), false);
                }

                if (this._insertBubble)
                {

                    // A null or empty image path falls back to the image embedded in the assembly,
                    // served through a web resource URL.
                    if (String.IsNullOrEmpty(this._alertSign))
                    {
                        AddExpandoAttribute(writer, this.ClientID, ATTR_ALERTSIGN, this.Page.ClientScript.GetWebResourceUrl(this.GetType(), VAL_ALERTSIGN), false);
                    }
                    else
                    {
                        AddExpandoAttribute(writer, this.ClientID, ATTR_ALERTSIGN, this._alertSign, false);
                    }

                    if (String.IsNullOrEmpty(this._iconClose))
                    {
                        AddExpandoAttribute(writer, this.ClientID, ATTR_ICONCLOSE, this.Page.ClientScript.GetWebResourceUrl(this.GetType(), VAL_ICONCLOSE), false);
                    }
                    else
                    {
                        AddExpandoAttribute(writer, this.ClientID, ATTR_ICONCLOSE, this._iconClose, false);
                    }
                    // The bubble element id is derived from the client id, e.g. "bubble_" +
                    // "ctl00_Range1" gives "bubble_ctl00_Range1", so each validator gets its own
                    // bubble.
                    AddExpandoAttribute(writer, this.ClientID, ATTR_BUBBLENAME, VAL_BUBBLENAME + this.ClientID, false);
                }
            }
        }

        protected override void  OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The script include is registered once per page and type, however many validators
            // share it.
            if (this.RenderUplevel == true && this.Page != null && !this.Page.ClientScript.IsClientScriptIncludeRegistered(this.GetType(), ATTR_JSCODENAME))
                this.Page.ClientScript.RegisterClientScriptInclude(ATTR_JSCODENAME, this.Page.ClientScript.GetWebResourceUrl(this.GetType(), VAL_JSCODENAME));
        }
        #endregion

        /// <summary>
        /// Changes the Color of the background of the field to the invalid color, if an valid color is set.
        /// </summary>
        /// <param name="isValid">Is the field validation valid?</param>
        protected virtual void ChangeBackgroundColor(bool isValid)
        {
            // FindControl runs in this validator's naming container, so the validated control must
            // sit in that same container; if it is not found, or is not a WebControl, nothing is
            // tinted.
            WebControl webControl = this.FindControl(this.ControlToValidate) as WebControl;
            if (webControl == null)
            {
                return;
            }

            if (!isValid)
            {
                // Without an invalid color the field keeps its current background on failure.
                if (_invalidColor != Color.Empty)
                {
                    webControl.BackColor = _invalidColor;
                }
            }
            else
            {
                // A valid result always resets the background to white, even when no invalid color
                // was set.
                webControl.BackColor = Color.White;
            }
        }

        #region Methods from BaseCompareValidator
        /// <summary>
        /// The .Net BaseCompareValidator doesn't allow us to change the date format, when
        /// talking about the ConvertCultureInvariantToCurrentCultureFormat, since .Net works internally with
        /// invariant fields. Because of that, we need to re-implement it.
        /// </summary>
        /// <param name="valueInString">Since we're not changing the value before
        /// calling it, we just pass the control value, no matter which culture format it is</param>
        /// <param name="type">Type of the validation operation</param>
        /// <returns></returns>
        internal string ConvertCultureInvariantToCurrentCultureFormat(string valueInString, ValidationDataType type)
        {
            object valueObject;
            // The success flag is ignored; if conversion fails, valueObject stays null and the
            // method returns an empty string.
            Convert(valueInString, type, true, out valueObject);

            // Dates come back as the current culture's short date, e.g. 2024-03-05 invariant
            // becomes "05.03.2024" under de-DE, so the client script can parse them the way the
            // user types.
            if (valueObject is DateTime)
            {
                return ((DateTime)valueObject).ToShortDateString();
            }
            else
            {
                return System.Convert.ToString(valueObject, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Adds the additional attributes to show an animated message.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="controlId"></param>
        /// <param name="attributeName"></param>
        /// <param name="attributeValue"></param>
        /// <param name="encode"></param>
        internal void AddExpandoAttribute(HtmlTextWriter writer, string controlId, string attributeName, string attributeValue, bool encode)
        {
            Page.ClientScript.RegisterExpandoAttribute(controlId, attributeName, attributeValue, encode);
        }

        /// <summary>
        /// Converts given string to the short date string in the current culture format;
        /// if the conversion is not possible, it is leaving it as it is.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        internal string ConvertToShortDateString(string text)
        {
            DateTime dateTimeInstance;

            // Text that cannot be parsed in the current culture comes back unchanged, and the
            // comparison then decides.
            if (DateTime.TryParse(text, CultureInfo.CurrentCulture,
                DateTimeStyles.None, out dateTimeInstance))
            {
                text = dateTimeInstance.ToShortDateString();
            }

            return text;
        }

        /// <summary>
        /// Validates, if the given parameter is in the standard format (us).
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        internal bool IsInStandardDateFormat(string date)
        {
            // Accepts three digit groups with a repeated separator ("-", "/", "." or ". "), e.g.
            // "12/31/2020" or "31. 12. 2020", but not "12/31-2020", since \2 requires the second
            // separator to equal the first.
            Regex r = new Regex(@"^\s*(\d+)([-/]|\. ?)(\d+)\2(\d+)\s*$");
            return r.Match(date).Success;
        }

        /// <summary>
        /// Checks, if the two given strings equals to each other, but ignoring cases.
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        internal bool EqualsIgnoreCase(string s1, string s2)
        {
            // Null and empty count as equal to each other.
            if (string.IsNullOrEmpty(s1) && string.IsNullOrEmpty(s2))
            {
                return true;
            }

            if (string.IsNullOrEmpty(s1) || string.IsNullOrEmpty(s2))
            {
                return false;
            }

            // With equal lengths checked first, the ranged Compare covers both whole strings.
            if (s2.Length != s1.Length)
            {
                return false;
            }

            return 0 == string.Compare(s1, 0, s2, 0, s2.Length, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
        #endregion
    }
}
