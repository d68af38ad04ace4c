using System;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.UI;
using System.Drawing;

namespace ExtendedValidators
{
    /// <summary>
    /// Base for validators that need no typed comparison (required, custom, regex); it mirrors
    /// BaseAnimatedCompareValidator, and the expando names must stay in step with it and the client
    /// script.
    /// </summary>
    public abstract class BaseAnimatedValidator:BaseValidator
    {
        #region String constants
        protected const string ATTR_EVALUATIONFUNCTION = "evaluationfunction";
        protected const string ATTR_INVALIDCOLOR = "invalidColor";
        protected const string ATTR_ALERTSIGN = "alertSign";
        protected const string ATTR_ICONCLOSE = "iconClose";
        protected const string ATTR_BUBBLENAME = "bubbleName";
        protected const string ATTR_CLIENTID = "clientId";
        protected const string ATTR_JSCODENAME = "AnimatedValidatorJS";
        //const strings for the value when the Properties aren't set (use default value)
        protected const string VAL_ALERTSIGN = "ExtendedValidators.images.alert-small.gif";
        protected const string VAL_ICONCLOSE = "ExtendedValidators.images.closeIcon.gif";
        protected const string VAL_BUBBLENAME = "bubble_";
        protected const string VAL_JSCODENAME = "ExtendedValidators.AnimatedValidator.js";
        #endregion

        #region Fields
        /// <summary>
        /// Color.Empty means no tint; the color then goes neither to the client nor to the
        /// server-side field.
        /// </summary>
        protected Color _invalidColor;
        protected string _alertSign;
        protected string _iconClose;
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
        /// Defaults: no tint, the embedded bubble images, bubble shown, black text.
        /// </summary>
        public BaseAnimatedValidator()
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
        protected override void Render(HtmlTextWriter writer)
        {
            // When client script is off, the message is written as a plain span instead of the
            // bubble, unless the base span already shows it (Text empty, Display not None); with
            // client script on, the script shows it.
            base.Render(writer);

            if (!EnableClientScript)
            {
                //so it doesn't get rendered when there is client validation activated.
                if (!IsValid && (this.Display == ValidatorDisplay.None || this.Text.Length > 0))
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Span);
                    writer.Write(ErrorMessage);
                    writer.RenderEndTag();
                }
            }
        }

        /// <summary>
        /// Adds the custom animatedvalidator attributes to the validator-control.
        /// </summary>
        /// <param name="writer"></param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (RenderUplevel == true)
            {
                // These expandos are keyed by ClientID and read by AnimatedValidator.js; renaming
                // a constant breaks the client side.
                AddExpandoAttribute(writer, this.ClientID, ATTR_CLIENTID, this.ClientID, false);
                AddExpandoAttribute(writer, this.ClientID, ATTR_EVALUATIONFUNCTION, ClientEvaluationFunction, false);
                if (_invalidColor != Color.Empty)
                {
                    AddExpandoAttribute(writer, this.ClientID, ATTR_INVALIDCOLOR, ColorTranslator.ToHtml(this._invalidColor), false); 
                }

                if (this._insertBubble)
                {

                    // A null or empty image path uses the image embedded in the assembly, served
                    // as a web resource.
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
                    // Bubble id is "bubble_" plus ClientID, unique per validator on the page.
                    AddExpandoAttribute(writer, this.ClientID, ATTR_BUBBLENAME, VAL_BUBBLENAME + this.ClientID, false);
                }
            }
        }

        /// <summary>
        /// Register the custom animatedvalidator javascript to the page, so it can be included
        /// and used.
        /// </summary>
        /// <param name="e"></param>
        protected override void  OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The include is registered once per page and type, however many validators share the
            // script.
            if (RenderUplevel == true && this.Page != null && !this.Page.ClientScript.IsClientScriptIncludeRegistered(this.GetType(), ATTR_JSCODENAME))
                this.Page.ClientScript.RegisterClientScriptInclude(ATTR_JSCODENAME, this.Page.ClientScript.GetWebResourceUrl(this.GetType(), VAL_JSCODENAME));
        }

        #endregion

        /// <summary>
        /// Changes the Color of the background of the field to the invalid color, if an valid color is set.
        /// </summary>
        /// <param name="isValid">Is the field validation valid?</param>
        protected virtual void ChangeBackgroundColor(bool isValid)
        {
            // The control is looked up in this validator's naming container; if it is missing or
            // not a WebControl, nothing is tinted.
            WebControl webControl = this.FindControl(this.ControlToValidate) as WebControl;
            if (webControl == null)
            {
                return;
            }

            if (!isValid)
            {
                // Failing without an invalid color leaves the background as it was.
                if (_invalidColor != Color.Empty)
                {
                    webControl.BackColor = _invalidColor;
                }
            }
            else
            {
                // Passing always sets white, replacing any background set in markup.
                webControl.BackColor = Color.White;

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
        #endregion
    }
}
