using System.Web.UI;

// The client script and images that the validators send, served through WebResource.axd.
[assembly: WebResource("ExtendedValidators.AnimatedValidator.js", "text/javascript")]
[assembly: WebResource("ExtendedValidators.images.alert-small.gif", "image/gif")]
[assembly: WebResource("ExtendedValidators.images.closeIcon.gif", "image/gif")]
