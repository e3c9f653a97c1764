/*
 * Display ad sizes, each tagged with a Description that holds its width-by-height text and can be
 * read through reflection.
 */
using System.ComponentModel; // Description属性

public enum TapjoyDisplayAdSize {
	[Description("320x50")]SIZE_320X50,
	[Description("640x100")]SIZE_640X100,
	[Description("768x90")]	SIZE_768X90
};
