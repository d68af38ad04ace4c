/*
 * Tests the server side of five validator types. Each test builds a fresh Page through OnPage,
 * which adds the two shared text boxes and the validator, and points ControlToValidate at the
 * first box. Check then writes the input text, runs Validate and returns IsValid. Several tests
 * reuse one validator and change its properties between checks, so the order of assertions
 * matters. EachValidatorTintsItsField also reads the input box's BackColor after each check.
 */
using System.Drawing;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Xunit;

namespace ExtendedValidators.Tests
{
    /// <summary>
    /// The server side of each validator, placed on a page beside the TextBox it checks.
    /// </summary>
    public class ValidatorTests
    {
        #region Helpers
        /// <summary>
        /// The IDs "Input" and "Other" are the names that ControlToValidate and ControlToCompare
        /// look up on the page.
        /// </summary>
        private readonly TextBox _input = new TextBox { ID = "Input" };
        private readonly TextBox _other = new TextBox { ID = "Other" };

        /// <summary>
        /// Each call builds a new Page but adds the same two text box instances. Earlier test steps
        /// therefore leave their Text and BackColor on the boxes.
        /// </summary>
        private T OnPage<T>(T validator) where T : BaseValidator
        {
            Page page = new Page();
            page.Controls.Add(this._input);
            page.Controls.Add(this._other);
            page.Controls.Add(validator);
            // This is set after the control is added, so it replaces any ControlToValidate given
            // in an initializer.
            validator.ControlToValidate = this._input.ID;
            return validator;
        }

        /// <summary>
        /// The input text is written before Validate, so the verdict and any tint reflect this text
        /// only.
        /// </summary>
        private bool Check(BaseValidator validator, string text)
        {
            this._input.Text = text;
            validator.Validate();
            return validator.IsValid;
        }
        #endregion

        [Fact]
        public void RequiredFieldFailsOnBlankOrWhitespace()
        {
            RequiredFieldAnimatedValidator validator = this.OnPage(new RequiredFieldAnimatedValidator());

            Assert.False(this.Check(validator, ""));
            Assert.False(this.Check(validator, "  "));
            Assert.True(this.Check(validator, "a"));
        }

        [Fact]
        public void RangeIsInclusiveAndRefusesBadBounds()
        {
            RangeAnimatedValidator validator = this.OnPage(new RangeAnimatedValidator { Type = ValidationDataType.Integer, MinimumValue = "1", MaximumValue = "10" });

            Assert.True(this.Check(validator, "5"));
            Assert.True(this.Check(validator, "10"));
            Assert.False(this.Check(validator, "11"));
            Assert.False(this.Check(validator, "x"));
            // Whitespace counts as empty, so the range check passes. Only the required-field
            // validator rejects a blank.
            Assert.True(this.Check(validator, " "));

            // A minimum of 20 above the maximum of 10 makes validation throw rather than return
            // false. A non-numeric bound for an Integer type throws too.
            validator.MinimumValue = "20";
            Assert.Throws<HttpException>(() => this.Check(validator, "5"));
            validator.MinimumValue = "one";
            Assert.Throws<HttpException>(() => this.Check(validator, "5"));
        }

        [Fact]
        public void CompareWithValueOrControl()
        {
            CompareAnimatedValidator validator = this.OnPage(new CompareAnimatedValidator { Type = ValidationDataType.Integer, ValueToCompare = "18", Operator = ValidationCompareOperator.GreaterThanEqual });

            Assert.True(this.Check(validator, "18"));
            Assert.False(this.Check(validator, "12"));

            validator.ValueToCompare = "x";
            Assert.Throws<HttpException>(() => this.Check(validator, "12"));
            // DataTypeCheck ignores the bad ValueToCompare and only asks whether the text parses
            // as an Integer. "12" parses, "1x" does not.
            validator.Operator = ValidationCompareOperator.DataTypeCheck;
            Assert.True(this.Check(validator, "12"));
            Assert.False(this.Check(validator, "1x"));

            // With the default String type and Equal operator, the texts must match exactly.
            // Differing only in letter case ("secreT") fails.
            CompareAnimatedValidator confirmation = this.OnPage(new CompareAnimatedValidator { ControlToCompare = this._other.ID });
            this._other.Text = "secret";
            Assert.True(this.Check(confirmation, "secret"));
            Assert.False(this.Check(confirmation, "secreT"));

            // "INPUT" differs from the ID "Input" only in case, and validation then throws.
            confirmation.ControlToCompare = "INPUT";
            Assert.Throws<HttpException>(() => this.Check(confirmation, "secret"));
        }

        [Fact]
        public void RegularExpressionMustMatchWholeInput()
        {
            RegularExpressionAnimatedValidator validator = this.OnPage(new RegularExpressionAnimatedValidator { ValidationExpression = @"\d+" });

            // Both strings contain digits yet fail, since the pattern must cover the whole text.
            Assert.False(this.Check(validator, "12a"));
            Assert.False(this.Check(validator, "a12"));
            Assert.True(this.Check(validator, "12"));
            // An invalid pattern throws at assignment, before any Validate call.
            Assert.Throws<HttpException>(() => validator.ValidationExpression = "(");

            // The markup that a designer drops on a page names this class.
            ToolboxDataAttribute toolbox = (ToolboxDataAttribute)System.Attribute.GetCustomAttribute(typeof(RegularExpressionAnimatedValidator), typeof(ToolboxDataAttribute));
            // {0} in ToolboxData is the tag prefix that the designer fills in.
            Assert.StartsWith("<{0}:RegularExpressionAnimatedValidator ", toolbox.Data);
        }

        [Fact]
        public void CustomLeavesTheVerdictToServerValidate()
        {
            CustomAnimatedValidator validator = this.OnPage(new CustomAnimatedValidator());
            int calls = 0;
            validator.ServerValidate += (sender, args) =>
            {
                calls++;
                args.IsValid = args.Value == "even";
            };

            Assert.True(this.Check(validator, "even"));
            Assert.False(this.Check(validator, "odd"));
            Assert.Equal(2, calls);

            // Blank text skips ServerValidate: the counter stays at 2 and the result is valid.
            Assert.True(this.Check(validator, " "));
            Assert.Equal(2, calls);

            // With ValidateEmptyText set, the blank reaches the handler (3 calls). The handler
            // rejects anything but "even".
            validator.ValidateEmptyText = true;
            Assert.False(this.Check(validator, " "));
            Assert.Equal(3, calls);
        }

        [Fact]
        public void EachValidatorTintsItsField()
        {
            BaseValidator[] validators =
            {
                new RequiredFieldAnimatedValidator { InvalidColor = Color.Red },
                new RangeAnimatedValidator { InvalidColor = Color.Red, Type = ValidationDataType.Integer, MinimumValue = "18", MaximumValue = "99" },
                new CompareAnimatedValidator { InvalidColor = Color.Red, Type = ValidationDataType.Integer, ValueToCompare = "18", Operator = ValidationCompareOperator.GreaterThanEqual },
                new RegularExpressionAnimatedValidator { InvalidColor = Color.Red, ValidationExpression = @"\d+" },
            };
            foreach (BaseValidator validator in validators)
            {
                this.OnPage(validator);
                // "12a" fails each of the other three: it is not an integer, and it is not all
                // digits.
                this.Check(validator, validator is RequiredFieldAnimatedValidator ? "" : "12a");
                Assert.Equal(Color.Red, this._input.BackColor);
                // "20" passes all four: it lies within 18..99, is at least 18, is all digits and
                // is non-blank. The box then goes back to White.
                this.Check(validator, "20");
                Assert.Equal(Color.White, this._input.BackColor);
            }

            CustomAnimatedValidator custom = this.OnPage(new CustomAnimatedValidator { InvalidColor = Color.Red });
            // The handler rejects everything, so even non-blank "20" tints the box.
            custom.ServerValidate += (sender, args) => args.IsValid = false;
            this.Check(custom, "20");
            Assert.Equal(Color.Red, this._input.BackColor);
        }

        [Fact]
        public void MessageIsAPlainSpanWithoutClientScript()
        {
            RequiredFieldAnimatedValidator validator = this.OnPage(new RequiredFieldAnimatedValidator { ErrorMessage = "Name is required", Text = "*", EnableClientScript = false });
            this.Check(validator, "");

            StringWriter html = new StringWriter();
            validator.RenderControl(new HtmlTextWriter(html));
            // With client script off, the rendered output holds the ErrorMessage in a bare span,
            // although Text is "*".
            Assert.Contains("<span>Name is required</span>", html.ToString());
        }
    }
}
