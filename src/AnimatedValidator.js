/*
 * AnimatedValidator.js: the client side of the animated validators.
 *
 * Each *_validate function is the evaluationfunction that one validator class names. It runs the
 * host's standard check for the expandos that the class sends, then shows or hides the bubble and
 * tints the validated field, reading invalidColor, alertSign, iconClose and bubbleName.
 */

function RFAV_validate(val)
{
    return AV_display(val, RequiredFieldValidatorEvaluateIsValid(val));
}

function RAV_validate(val)
{
    return AV_display(val, RangeValidatorEvaluateIsValid(val));
}

function CompAV_validate(val)
{
    // The operator is only sent when it is not Equal.
    if (typeof (val.operator) != "string")
    {
        val.operator = "Equal";
    }
    return AV_display(val, CompareValidatorEvaluateIsValid(val));
}

function REV_validate(val)
{
    return AV_display(val, RegularExpressionValidatorEvaluateIsValid(val));
}

function CustAV_validate(val)
{
    return AV_display(val, CustomValidatorEvaluateIsValid(val));
}

/*
 * Shows the verdict: on a failure the field takes invalidColor and the bubble fades in next to it;
 * on a pass the bubble hides and the field turns white, as ChangeBackgroundColor does on the
 * server. With a bubble the validator's own span stays hidden.
 */
function AV_display(val, isValid)
{
    var field = document.getElementById(val.controltovalidate);
    var hasBubble = typeof (val.bubbleName) == "string";
    var bubble = null;

    if (hasBubble)
    {
        val.style.visibility = "hidden";
        bubble = document.getElementById(val.bubbleName);
    }

    if (isValid)
    {
        field.style.backgroundColor = "white";
        if (bubble != null)
        {
            bubble.style.display = "none";
        }
        return true;
    }

    if (typeof (val.invalidColor) == "string")
    {
        field.style.backgroundColor = val.invalidColor;
    }
    if (hasBubble)
    {
        if (bubble == null)
        {
            bubble = AV_createBubble(val);
            field.parentNode.insertBefore(bubble, field.nextSibling);
        }
        AV_fadeIn(bubble);
    }
    return false;
}

/*
 * Builds the bubble: the alert image, the error message and the close icon, which hides it.
 */
function AV_createBubble(val)
{
    var bubble = document.createElement("span");
    bubble.id = val.bubbleName;
    bubble.style.cssText = "margin-left:6px;padding:3px 6px;border:1px solid #c00;border-radius:6px;background:#fff8e0;color:#000;";

    var alertSign = document.createElement("img");
    alertSign.src = val.alertSign;
    alertSign.alt = "";
    bubble.appendChild(alertSign);

    var message = document.createElement("span");
    message.style.margin = "0 6px";
    message.appendChild(document.createTextNode(val.errormessage));
    bubble.appendChild(message);

    var iconClose = document.createElement("img");
    iconClose.src = val.iconClose;
    iconClose.alt = "close";
    iconClose.style.cursor = "pointer";
    iconClose.onclick = function ()
    {
        bubble.style.display = "none";
    };
    bubble.appendChild(iconClose);
    return bubble;
}

/*
 * Shows the bubble and raises its opacity from 0 to 1 in ten steps.
 */
function AV_fadeIn(bubble)
{
    var opacity = 0;
    clearInterval(bubble.fade);
    bubble.style.opacity = opacity;
    bubble.style.display = "inline-block";
    bubble.fade = setInterval(function ()
    {
        opacity += 0.1;
        bubble.style.opacity = Math.min(opacity, 1);
        if (opacity >= 1)
        {
            clearInterval(bubble.fade);
        }
    }, 30);
}
