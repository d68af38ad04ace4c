<%@ Page Language="C#" %>
<%@ Register Assembly="ExtendedValidators" Namespace="ExtendedValidators" TagPrefix="ev" %>
<!DOCTYPE html>
<script runat="server">
    // The custom rule, the same on both sides: an even number.
    protected void Even_ServerValidate(object source, ServerValidateEventArgs args)
    {
        int number;
        args.IsValid = int.TryParse(args.Value, out number) && number % 2 == 0;
    }

    // The submit button has validated the page by now.
    protected void Page_PreRender(object sender, EventArgs e)
    {
        if (this.IsPostBack)
        {
            this.Verdict.Text = this.IsValid ? "valid" : "invalid";
        }
    }
</script>
<html>
<head runat="server">
    <title>ExtendedValidators example</title>
    <script type="text/javascript">
        function Even_ClientValidate(source, args) {
            args.IsValid = /^[-+]?\d+$/.test(args.Value) && parseInt(args.Value, 10) % 2 == 0;
        }
    </script>
</head>
<body>
    <form id="Form" runat="server">
        <p>Name: <asp:TextBox ID="Name" runat="server" />
            <ev:RequiredFieldAnimatedValidator ID="NameRequired" runat="server" ControlToValidate="Name"
                ErrorMessage="A name is required." InvalidColor="#FFCCCC" /></p>
        <p>Age: <asp:TextBox ID="Age" runat="server" />
            <ev:RangeAnimatedValidator ID="AgeRange" runat="server" ControlToValidate="Age" Type="Integer"
                MinimumValue="18" MaximumValue="99" ErrorMessage="The age must be from 18 to 99." InvalidColor="#FFCCCC" /></p>
        <p>Password: <asp:TextBox ID="Password" runat="server" /></p>
        <p>Confirmation: <asp:TextBox ID="Confirmation" runat="server" />
            <ev:CompareAnimatedValidator ID="ConfirmationCompare" runat="server" ControlToValidate="Confirmation"
                ControlToCompare="Password" ErrorMessage="The confirmation differs from the password." InvalidColor="#FFCCCC" /></p>
        <p>Digits: <asp:TextBox ID="Digits" runat="server" />
            <ev:RegularExpressionAnimatedValidator ID="DigitsOnly" runat="server" ControlToValidate="Digits"
                ValidationExpression="\d+" ErrorMessage="Digits only." InvalidColor="#FFCCCC" /></p>
        <p>Even number: <asp:TextBox ID="Even" runat="server" />
            <ev:CustomAnimatedValidator ID="EvenCustom" runat="server" ControlToValidate="Even"
                ClientValidationFunction="Even_ClientValidate" OnServerValidate="Even_ServerValidate"
                ErrorMessage="An even number, please." InvalidColor="#FFCCCC" /></p>
        <p><asp:Button ID="Submit" runat="server" Text="Submit" /></p>
        <p>Server's verdict: <asp:Label ID="Verdict" runat="server" /></p>
    </form>
</body>
</html>
