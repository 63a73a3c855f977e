using System;
using System.Globalization;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;


namespace PrineNex.Common.Internal.Drawing {
	using System.Windows.Forms;
	using System.Drawing;

	/// <summary> Represents an HSL Color value. </summary>
	[TypeConverter(typeof(HSLColorConverter))]
	internal struct HSLColor {
		/// <summary>
		/// Alpha color channel
		/// </summary>
		private float _a;
		
		/// <summary>
		/// Hue Color Channel
		/// </summary>
		private float _h;
		
		/// <summary>
		/// Saturation Color Channel
		/// </summary>
		private float _s;
		
		/// <summary>
		/// Luminance Color Channel
		/// </summary>
		private float _l;

		/// <summary>
		/// Creates a new HSL colorspace color
		/// </summary>
		/// <param name="a">Alpha</param>
		/// <param name="h">Hue</param>
		/// <param name="s">Saturation</param>
		/// <param name="l">Luminance</param>
		private HSLColor(float a, float h, float s, float l) {
			this._a = a;
			this._h = h;
			this._s = s;
			this._l = l;
		}
	
		/// <summary>
		/// Gets the value of the alpha channel
		/// </summary>
		public float A {
			get { return _a; }
		}
		
		/// <summary>
		/// Gets the value of the hue color channel
		/// </summary>
		public float H {
			get { return _h; }
		}

		/// <summary>
		/// Gets the value of the saturation color channel
		/// </summary>
		public float S {
			get { return _s; }
		}

		/// <summary>
		/// Gets the value of the luminance color channel
		/// </summary>
		public float L {
			get { return _l; }
		}

		/// <summary>
		/// Converts this HSL color value into an equivalent color from the sRGB colorspace
		/// </summary>
		/// <returns>an sRGB color which represents the equivalent color of this HSL color or just this color if this HSL value falls outside of the gamut of the sRGB colorspace</returns>
		public Color ToColor() {
			return ToColor(_a, _h, _s, _l);
		}

		/// <summary>
		/// Converts this HSL color value to a string representation
		/// </summary>
		public override string ToString() {
			// Each component is written as a byte (value times 255, rounded), so the text keeps
			// only 256 steps per channel. For H = 0.0837 this gives 21, which Parse reads back as
			// about 0.0824.
			byte b1 = (byte)(Math.Round((this.H * 255.0f)));
			byte b2 = (byte)(Math.Round((this.S * 255.0f)));
			byte b3 = (byte)(Math.Round((this.L * 255.0f)));
			string cs = b1.ToString() + ", " + b2.ToString() + ", " + b3.ToString();
			
			// Alpha is written only when it is not exactly 1. Opaque colors therefore get three
			// values and others four, the two shapes Parse accepts.
			if (this.A != 1.0f) {
				cs = ((byte)(Math.Round((this.A * 255.0f)))).ToString() + ", " + cs;
			}

			return cs;
		}

		/// <summary>
		/// Converts an HSL value into an equivalent color from the sRGB colorspace
		/// </summary>
		/// <param name="color">an HSL value to convert to its sRGB equivalent</param>
		/// <returns>an sRGB color which represents the equivalent color of the given HSL color or Color.Empty if the given HSL value falls outside of the gamut of the sRGB colorspace</returns>
		public static implicit operator Color(HSLColor color) {
			return color.ToColor();
		}

		/// <summary>
		/// Creates an HSL color from the given HSL values
		/// </summary>
		/// <param name="h">the hue value</param>
		/// <param name="s">the saturation value</param>
		/// <param name="l">the luminance value</param>
		/// <returns>an HSL color representing the given HSL values</returns>
		public static HSLColor FromAhsl(float h, float s, float l) {
			return new HSLColor(1f, h, s, l);
		}

		/// <summary>
		/// Creates an HSL color from the given HSL values
		/// </summary>
		/// <param name="a">the alpha value</param>
		/// <param name="h">the hue value</param>
		/// <param name="s">the saturation value</param>
		/// <param name="l">the luminance value</param>
		/// <returns>an HSL color representing the given HSL values</returns>
		public static HSLColor FromAhsl(float a, float h, float s, float l) {
			return new HSLColor(a, h, s, l);
		}

		/// <summary>
		/// Creates an HSL color from the given array of HSL values
		/// </summary>
		/// <param name="ahsl">The array of ALPHA, HUE, SATURATION, LUMINANCE values</param>
		/// <returns>an HSL color representing the given HSL values</returns>
		public static HSLColor FromAhsl(Single[] ahsl) {
			return new HSLColor(ahsl[0], ahsl[1], ahsl[2], ahsl[3]);
		}

		/// <summary>
		/// Converts an sRGB color to an equivalent HSL color 
		/// </summary>
		/// <param name="color">the sRGB color to convert</param>
		/// <returns>an HSL color representing the approximate equivalent of the given sRGB color</returns>
		public static HSLColor FromColor(Color color) {
			return FromArgb(color.A, color.R, color.G, color.B);
		}

		/// <summary>
		/// Converts 8-bit sRGB color values to an HSL color
		/// </summary>
		/// <param name="r">the red value</param>
		/// <param name="g">the green value</param>
		/// <param name="b">the blue value</param>
		/// <returns>an HSL color representing the approximate equivalent of the given sRGB colors</returns>
		public static HSLColor FromArgb(int r, int g, int b) {
			return FromArgb(255, r, g, b);
		}

		/// <summary>
		/// Converts 8-bit sRGB color values to an HSL color
		/// </summary>
		/// <param name="a">the alpha value</param>
		/// <param name="r">the red value</param>
		/// <param name="g">the green value</param>
		/// <param name="b">the blue value</param>
		/// <returns>an HSL color representing the approximate equivalent of the given sRGB colors</returns>
		public static HSLColor FromArgb(int a, int r, int g, int b) {
			return FromAhsl(RGBtoHSL(a, r, g, b, null));
		}

		/// <summary>
		/// Converts the provided HSL color values into an equivalent color from the sRGB colorspace
		/// </summary>
		/// <param name="h">the hue value</param>
		/// <param name="s">the saturation value</param>
		/// <param name="l">the luminance value</param>
		/// <returns>an sRGB color which represents the equivalent color of the given HSL values or Color.Empty if the given values fall outside of the gamut of the sRGB colorspace</returns>
		public static Color ToColor(float h, float s, float l) {
			return Color.FromArgb(HSLtoRGB(1.0f, h, s, l));
		}

		/// <summary>
		/// Converts the provided HSL color values into an equivalent color from the sRGB colorspace
		/// </summary>
		/// <param name="a">the alpha value</param>
		/// <param name="h">the hue value</param>
		/// <param name="s">the saturation value</param>
		/// <param name="l">the luminance value</param>
		/// <returns>an sRGB color which represents the equivalent color of the given HSL values or Color.Empty if the given values fall outside of the gamut of the sRGB colorspace</returns>
		public static Color ToColor(float a, float h, float s, float l) {
			return Color.FromArgb(HSLtoRGB(a, h, s, l));
		}

		/// <summary>
		/// Converts the provided array of HSL color values into an equivalent color from the sRGB colorspace
		/// </summary>
		/// <param name="ahsl">the array of HSL color values</param>
		/// <returns>an sRGB color which represents the equivalent color of the given HSL values or Color.Empty if the given values fall outside of the gamut of the sRGB colorspace</returns>
		public static Color ToColor(float[] ahsl) {
			return Color.FromArgb(HSLtoRGB(ahsl[0], ahsl[1], ahsl[2], ahsl[3]));
		}

		/// <summary>
		/// Converts an sRGB color to an array of HSL color values
		/// </summary>
		/// <param name="color">the sRGB color</param>
		/// <param name="hslvals">the array to receive the HSL color values</param>
		/// <returns>an array of floats that represent the HSL color values of the color.  Values are specifed in the range [0-1]</returns>
		public static float[] ColortoHSL(Color color, float[] hslvals) {
			return RGBtoHSL(color.A, color.R, color.G, color.B, hslvals);
		}

		/// <summary>
		/// Converts an sRGB color to an array of HSL color values
		/// </summary>
		/// <param name="r">the red value of the sRGB color</param>
		/// <param name="g">the green value of the sRGB color</param>
		/// <param name="b">the blue value of the sRGB color</param>
		/// <param name="hslvals">the array to receive the HSL color values</param>
		/// <returns>an array of floats that represent the HSL color values of the color.  Values are specifed in the range [0-1]</returns>
		public static float[] RGBtoHSL(int r, int g, int b, float[] hslvals) {
			return RGBtoHSL(255, r, g, b, hslvals);
		}

		/// <summary>
		/// Converts an sRGB color to an array of HSL color values
		/// </summary>
		/// <param name="a">the alpha value of the sRGB color</param>
		/// <param name="r">the red value of the sRGB color</param>
		/// <param name="g">the green value of the sRGB color</param>
		/// <param name="b">the blue value of the sRGB color</param>
		/// <param name="hslvals">the array to receive the HSL color values</param>
		/// <returns>an array of floats that represent the HSL color values of the color.  Values are specifed in the range [0-1]</returns>
		public static float[] RGBtoHSL(int a, int r, int g, int b, float[] hslvals) {
			// A null array is replaced by a new one, so the result must be taken from the return
			// value. A supplied array needs at least four elements and is overwritten.
			if (hslvals == null) hslvals = new float[4];

			float min, max, delta;
			float h, s, l;
		
			float var_r = (float)(r / 255.0f);
			float var_g = (float)(g / 255.0f);
			float var_b = (float)(b / 255.0f);
		
			max = (var_r > var_g) ? var_r : var_g;
			if (var_b > max) max = var_b;
			min = (var_r < var_g) ? var_r : var_g;
			if (var_b < min) min = var_b;

			delta = max - min;

			l = (float)((max + min) / 2.0f);
		
		
			// Equal channels mean a gray, so hue and saturation are zero. This also keeps delta,
			// which is zero here, out of the divisions below.
			if (min == max) {
				s = (float)0.0f;
				h = (float)0.0f;
			} else {
				// The saturation denominator depends on which half of the lightness range the
				// color lies in. This keeps s within [0, 1] for valid input.
				if (l < 0.5) {
					s = (float)(delta / (max + min));
				} else {
					s = (float)(delta / (2.0f - max - min));
				}

				// Worked example for r = 255, g = 128, b = 0: max = 1, min = 0, l = 0.5 and s = 1.
				// del_g is about 0.498 and del_b = 1, so the red branch gives h of about 0.502.
				// That becomes 30.1 degrees and finally about 0.0837.
				float del_r = (float)((max - var_r) / delta);
				float del_g = (float)((max - var_g) / delta);
				float del_b = (float)((max - var_b) / delta);
				
				if (var_r == max) {
					h = del_b - del_g;
				} else if (var_g == max) {
					h = 2.0f + del_r - del_b;
				} else if (var_b == max) {
					h = 4.0f + del_g - del_r;
				} else {
					h = (float)0.0f;
				}

				h = h * 60.0f;
				// When red is the largest channel and blue exceeds green, h is negative, so it is
				// moved into [0, 360) before scaling to [0, 1).
				if (h < 0.0) h = h + 360.0f;
				h = h / 360.0f;
			}

			// The output order is alpha, hue, saturation, luminance, all in [0, 1], matching what
			// FromAhsl and HSLtoRGB read.
			hslvals[0] = (float)(a / 255.0f);
			hslvals[1] = (float)(h);
			hslvals[2] = (float)(s);
			hslvals[3] = (float)(l);

			return hslvals;
		}

		/// <summary>
		/// Converts an HSL value into its rgb contribution
		/// </summary>
		/// <param name="t1">t1 constant</param>
		/// <param name="t2">t2 constant</param>
		/// <param name="t3">t3</param>
		/// <returns>the color value of the given color channel</returns>
		private static int InternalToRGB(float t1, float t2, float t3) {
			// Callers pass h plus or minus one third, so with h in [0, 1] a single wrap brings t3
			// back into [0, 1].
			if (t3 < 0.0f) {
				t3 = t3 + 1.0f;
			} else if (t3 > 1.0f) {
				t3 = t3 - 1.0f;
			}
			
			float c;

			// This is a ramp over the hue circle. It rises from t1 to t2 over the first sixth and
			// stays at t2 up to one half. It falls back to t1 by two thirds and stays at t1 after
			// that.
			if (((6.0f * t3) < 1.0f)) {
				c =  t1 + ((t2 - t1) * 6.0f * t3);
			} else if (((2.0f * t3) < 1.0f)) {
				c =  t2;
			} else if (((3.0f * t3) < 2.0f)) {
				c =  t1 + ((t2 - t1) * (0.6666667f - t3) * 6.0f);
			} else {
				c = t1;
			}

			// The channel is truncated, not rounded, so converting from RGB and back can come out
			// one step lower.
			return (int)(255.0f * c);
		}

		/// <summary>
		/// Converts HSL color values to an sRGB color
		/// </summary>
		/// <param name="h">the hue value</param>
		/// <param name="s">the saturation value</param>
		/// <param name="l">the luminance value</param>
		/// <returns>an sRGB color which represents the equivalent color of the given HSL values</returns>
		public static int HSLtoRGB(float h, float s, float l) {
			return HSLtoRGB(1.0f, h, s, l);
		}

		/// <summary>
		/// Converts HSL color values to an sRGB color
		/// </summary>
		/// <param name="a">the alpha value</param>
		/// <param name="h">the hue value</param>
		/// <param name="s">the saturation value</param>
		/// <param name="l">the luminance value</param>
		/// <returns>an sRGB color which represents the equivalent color of the given HSL values</returns>
		public static int HSLtoRGB(float a, float h, float s, float l) {
			// Inputs are expected in [0, 1]. The shifts below do not mask, so a channel outside
			// 0..255 would spill into the neighbouring bits of the packed value.
			int alpha = (int)(255.0f * a);

			int red, green, blue;
			if (s == 0) {
				int il = (int)(255.0f * l);
				red = il;
				green = il;
				blue = il;
			} else {
				float var_1;
				
				// var_1 is the upper bound and var_2 the lower bound of the channel values.
				// Example for h = 0, s = 1, l = 0.5: var_1 = 1 and var_2 = 0, giving red 255,
				// green 0 and blue 0.
				if (l < 0.5) {
					var_1 = (float)(l * (1.0f + s));
				} else {
					var_1 = (float)((l + s) - (l * s));
				}
				
				float var_2 = (2.0f * l) - var_1;
				
				// Red is sampled one third ahead of the hue and blue one third behind, so the
				// channels are 120 degrees apart.
				red = InternalToRGB(var_2, var_1, h + 0.33333334f);
				green = InternalToRGB(var_2, var_1, h);
				blue = InternalToRGB(var_2, var_1, h - 0.33333334f);
			}

			// The channels are packed as 0xAARRGGBB for Color.FromArgb(int). An alpha of 255 makes
			// the int negative, which that call accepts.
			return (alpha << 24) | (red << 16) | (green << 8) | blue;
		}

		/// <summary>
		/// Converts HSL color values to an sRGB color
		/// </summary>
		/// <param name="ahsv">the AHSL values</param>
		/// <returns>an sRGB color which represents the equivalent color of the given HSL values</returns>
		public static int HSLtoRGB(float[] ahsv) {
			return HSLtoRGB(ahsv[0], ahsv[1], ahsv[2], ahsv[3]);
		}

		/// <summary>
		/// Components are compared exactly as floats, so two colors reached through different
		/// conversions can differ in the last bits and compare unequal.
		/// </summary>
		public bool Equals(HSLColor color) {
			return this._a == color._a && this._h == color._h && this._s == color._s && this._l == color._l;
		}

		public override bool Equals(object o) {
			if (!(o is HSLColor)) return false;
		
			return Equals((HSLColor)o);
		}

		public override int GetHashCode() {
			// Equal fields give equal sums, which keeps this consistent with Equals. Example: a =
			// 1, h = 0.5, s = 0.2, l = 0.3 gives 1052.3, truncated to 1052.
			return (int)((this._a * 1000) + (this._h * 100) + (this._s * 10) + this._l);
		}

		/// <summary>
		/// Converts the HSL color string representation to an HSLColor value
		/// </summary>
		/// <param name="value">The color in string form</param>
		/// <returns>An HSLColor value</returns>
		public static HSLColor Parse(string value) {
			NumberFormatInfo formatInfo = CultureInfo.InvariantCulture.NumberFormat;

			// Three values mean an opaque color; four put alpha first. Each value is parsed as a
			// byte with the invariant culture, so a value above 255 or a non-number makes
			// byte.Parse throw, and a null value throws on Trim.
			string[] vals = StringUtil.Split(value.Trim(), new char[] { ',' });
			if (vals.Length == 3 || vals.Length == 4) {
				byte alpha = 255, h, s, l;
				int offset = 0;
				if (vals.Length == 4) {
					alpha = byte.Parse(vals[offset++], formatInfo);
				}

				h = byte.Parse(vals[offset++], formatInfo);
				s = byte.Parse(vals[offset++], formatInfo);
				l = byte.Parse(vals[offset++], formatInfo);
				
				// Dividing by 255 maps the bytes back into [0, 1], with 255 becoming exactly 1.
				return HSLColor.FromAhsl(alpha / 255.0f, h / 255.0f, s / 255.0f, l / 255.0f);
			} else {
				throw new ArgumentException("Cannot convert string to an HSLColor");
			}
		}
	}

	/// <summary>
	/// HSBColor -
	/// Represents the HSB Color Space
	/// </summary>
	[TypeConverter(typeof(HSBColorConverter))]
	internal struct HSBColor {
		/// <summary>
		/// Alpha color channel
		/// </summary>
		private float _a;
		
		/// <summary>
		/// Hue Color Channel
		/// </summary>
		private float _h;
		
		/// <summary>
		/// Saturation Color Channel
		/// </summary>
		private float _s;
		
		/// <summary>
		/// Brightness Color Channel
		/// </summary>
		private float _b;

		/// <summary>
		/// Creates a new HSB colorspace color
		/// </summary>
		/// <param name="a">Alpha</param>
		/// <param name="h">Hue</param>
		/// <param name="s">Saturation</param>
		/// <param name="b">Brightness</param>
		private HSBColor(float a, float h, float s, float b) {
			this._a = a;
			this._h = h;
			this._s = s;
			this._b = b;
		}
	
		/// <summary>
		/// Gets the value of the alpha channel
		/// </summary>
		public float A {
			get { return _a; }
		}
		
		/// <summary>
		/// Gets the value of the hue color channel
		/// </summary>
		public float H {
			get { return _h; }
		}

		/// <summary>
		/// Gets the value of the saturation color channel
		/// </summary>
		public float S {
			get { return _s; }
		}

		/// <summary>
		/// Gets the value of the brightness color channel
		/// </summary>
		public float B {
			get { return _b; }
		}

		/// <summary>
		/// Converts this HSB color value into an equivalent color from the sRGB colorspace
		/// </summary>
		/// <returns>an sRGB color which represents the equivalent color of this HSB color</returns>
		public Color ToColor() {
			return ToColor(_a, _h, _s, _b);
		}

		/// <summary>
		/// Converts this HSB color value to a string representation
		/// </summary>
		public override string ToString() {
			// Same format as HSLColor: bytes of value times 255, with alpha first only when it is
			// not exactly 1.
			byte b1 = (byte)(Math.Round((this.H * 255.0f)));
			byte b2 = (byte)(Math.Round((this.S * 255.0f)));
			byte b3 = (byte)(Math.Round((this.B * 255.0f)));
			string cs = b1.ToString() + ", " + b2.ToString() + ", " + b3.ToString();
			
			if (this.A != 1.0f) {
				cs = ((byte)(Math.Round((this.A * 255.0f)))).ToString() + ", " + cs;
			}

			return cs;
		}

		/// <summary>
		/// Converts an HSB value into an equivalent color from the sRGB colorspace
		/// </summary>
		/// <param name="color">an HSB value to convert to its sRGB equivalent</param>
		/// <returns>an sRGB color which represents the equivalent color of the given HSB color</returns>
		public static implicit operator Color(HSBColor color) {
			return color.ToColor();
		}

		/// <summary>
		/// Creates an HSB color from the given HSB values
		/// </summary>
		/// <param name="h">the hue value</param>
		/// <param name="s">the saturation value</param>
		/// <param name="b">the brightness value</param>
		/// <returns>an HSB color representing the given HSB values</returns>
		public static HSBColor FromAhsb(float h, float s, float b) {
			return new HSBColor(1.0f, h, s, b);
		}

		/// <summary>
		/// Creates an HSB color from the given HSB values
		/// </summary>
		/// <param name="a">the alpha value</param>
		/// <param name="h">the hue value</param>
		/// <param name="s">the saturation value</param>
		/// <param name="b">the brightness value</param>
		/// <returns>an HSB color representing the given HSB values</returns>
		public static HSBColor FromAhsb(float a, float h, float s, float b) {
			return new HSBColor(a, h, s, b);
		}

		/// <summary>
		/// Creates an HSB color from the given array of HSB values
		/// </summary>
		/// <param name="ahsb">The array of ALPHA, HUE, SATURATION, BRIGHTNESS values</param>
		/// <returns>an HSB color representing the given HSB values</returns>
		public static HSBColor FromAhsb(Single[] ahsb) {
			return new HSBColor(ahsb[0], ahsb[1], ahsb[2], ahsb[3]);
		}

		/// <summary>
		/// Converts an sRGB color to an equivalent HSB color 
		/// </summary>
		/// <param name="color">the sRGB color to convert</param>
		/// <returns>an HSB color representing the approximate equivalent of the given sRGB color</returns>
		public static HSBColor FromColor(Color color) {
			return FromArgb(color.A, color.R, color.G, color.B);
		}

		/// <summary>
		/// Converts 8-bit sRGB color values to an HSB color
		/// </summary>
		/// <param name="r">the red value</param>
		/// <param name="g">the green value</param>
		/// <param name="b">the blue value</param>
		/// <returns>an HSB color representing the approximate equivalent of the given sRGB colors</returns>
		public static HSBColor FromArgb(int r, int g, int b) {
			return FromArgb(255, r, g, b);
		}

		/// <summary>
		/// Converts 8-bit sRGB color values to an HSB color
		/// </summary>
		/// <param name="a">the alpha value</param>
		/// <param name="r">the red value</param>
		/// <param name="g">the green value</param>
		/// <param name="b">the blue value</param>
		/// <returns>an HSB color representing the approximate equivalent of the given sRGB colors</returns>
		public static HSBColor FromArgb(int a, int r, int g, int b) {
			return FromAhsb(RGBtoHSB(a, r, g, b, null));
		}

		/// <summary>
		/// Converts the provided HSB color values into an equivalent color from the sRGB colorspace
		/// </summary>
		/// <param name="h">the hue value</param>
		/// <param name="s">the saturation value</param>
		/// <param name="b">the brightness value</param>
		/// <returns>an sRGB color which represents the equivalent color of the given HSB values</returns>
		public static Color ToColor(float h, float s, float b) {
			return Color.FromArgb(HSBtoRGB(1.0f, h, s, b));
		}

		/// <summary>
		/// Converts the provided HSB color values into an equivalent color from the sRGB colorspace
		/// </summary>
		/// <param name="a">the alpha value</param>
		/// <param name="h">the hue value</param>
		/// <param name="s">the saturation value</param>
		/// <param name="b">the brightness value</param>
		/// <returns>an sRGB color which represents the equivalent color of the given HSB values</returns>
		public static Color ToColor(float a, float h, float s, float b) {
			return Color.FromArgb(HSBtoRGB(a, h, s, b));
		}

		/// <summary>
		/// Converts the provided array of HSB color values into an equivalent color from the sRGB colorspace
		/// </summary>
		/// <param name="ahsb">the array of HSB color values</param>
		/// <returns>an sRGB color which represents the equivalent color of the given HSB values</returns>
		public static Color ToColor(float[] ahsb) {
			return Color.FromArgb(HSBtoRGB(ahsb[0], ahsb[1], ahsb[2], ahsb[3]));
		}

		/// <summary>
		/// Converts an sRGB color to an array of HSB color values
		/// </summary>
		/// <param name="color">the sRGB color</param>
		/// <param name="hsbvals">the array to receive the HSB color values</param>
		/// <returns>an array of floats that represent the HSB color values of the color.  Values are specifed in the range [0-1]</returns>
		public static float[] ColortoHSB(Color color, float[] hsbvals) {
			return RGBtoHSB(color.A, color.R, color.G, color.B, hsbvals);
		}

		/// <summary>
		/// Converts an sRGB color to an array of HSB color values
		/// </summary>
		/// <param name="r">the red value of the sRGB color</param>
		/// <param name="g">the green value of the sRGB color</param>
		/// <param name="b">the blue value of the sRGB color</param>
		/// <param name="hsbvals">the array to receive the HSB color values</param>
		/// <returns>an array of floats that represent the HSB color values of the color.  Values are specifed in the range [0-1]</returns>
		public static float[] RGBtoHSB(int r, int g, int b, float[] hsbvals) {
			return RGBtoHSB(255, r, g, b, hsbvals);
		}

		/// <summary>
		/// Converts an sRGB color to an array of HSB color values
		/// </summary>
		/// <param name="a">the alpha value of the sRGB color</param>
		/// <param name="r">the red value of the sRGB color</param>
		/// <param name="g">the green value of the sRGB color</param>
		/// <param name="b">the blue value of the sRGB color</param>
		/// <param name="hsbvals">the array to receive the HSB color values</param>
		/// <returns>an array of floats that represent the HSB color values of the color.  Values are specifed in the range [0-1]</returns>
		public static float[] RGBtoHSB(int a, int r, int g, int b, float[] hsbvals) {
			// As in HSLColor, a null array is replaced, so the result must be taken from the
			// return value.
			if (hsbvals == null) hsbvals = new float[4];

			float h, s, v;
			int max;
			int min;
		
			// The channels stay integers here. Brightness is the largest channel divided by 255.
			max = r > g ? r : g;
			if (b > max) max = b;
			min = r < g ? r : g;
			if (b < min) min = b;

			v = (float)max / 255.0f;
		
			// Black has max 0, so saturation is set to zero instead of dividing by zero.
			if (max != 0) {
				s = ((float) (max - min)) / ((float) max);
			} else {
				s = 0.0f;
			}

			// the algorithm does not work for achromatic colors
			if (s == 0.0f) {
				h = 0.0f;
			} else {
				// max - min is nonzero here because s is. Example for r = 255, g = 128, b = 0: v =
				// 1, s = 1, delta_g = 127/255 and delta_b = 1. So h = (1 - 0.498) / 6, about
				// 0.0837, the same hue HSLColor gives.
				float delta_r = ((float) (max - r)) / ((float) (max - min));
				float delta_g = ((float) (max - g)) / ((float) (max - min));
				float delta_b = ((float) (max - b)) / ((float) (max - min));
				
				if (r == max) {
					h = delta_b - delta_g;
				} else if (g == max) {
					h = 2.0f + delta_r - delta_b;
				} else {
					h = 4.0f + delta_g - delta_r;
				}

				// Dividing by 6 maps the sector number straight into [0, 1). A negative result
				// from the red branch wraps by adding 1.
				h = h / 6.0f;
				if (h < 0.0f) h = h + 1.0f;
			}

			hsbvals[0] = a / 255.0f;
			hsbvals[1] = (float)h;
			hsbvals[2] = (float)s;
			hsbvals[3] = (float)v;

			return hsbvals;
		}

		/// <summary>
		/// Converts HSB color values to an sRGB color
		/// </summary>
		/// <param name="h">the hue value</param>
		/// <param name="s">the saturation value</param>
		/// <param name="b">the brightness value</param>
		/// <returns>an sRGB color which represents the equivalent color of the given HSB values</returns>
		public static int HSBtoRGB(float h, float s, float b) {
			return HSBtoRGB(1.0f, h, s, b);
		}

		/// <summary>
		/// Converts HSB color values to an sRGB color
		/// </summary>
		/// <param name="a">the alpha value</param>
		/// <param name="h">the hue value</param>
		/// <param name="s">the saturation value</param>
		/// <param name="b">the brightness value</param>
		/// <returns>an sRGB color which represents the equivalent color of the given HSB values</returns>
		public static int HSBtoRGB(float a, float h, float s, float b) {
			int alpha = (int)(a * 255);
			int red = 0;
			int green = 0;
			int blue = 0;

			if (s == 0.0f) {
				// Unlike in HSLColor, channels here are rounded by adding 0.5 before truncation.
				int gray = (int)(b * 255.0f + 0.5f);
				blue = gray;
				green = gray;
				red = gray;
			} else {
				float f, p, q, t;
				
				// Taking off the integer part wraps any hue, including 1 and negative values, into
				// [0, 1). Multiplying by 6 gives the sector in [0, 6), and f is the position
				// inside it.
				float ih = ((h - (float)Math.Floor(h))) * 6.0f;
				f = ih - (float)Math.Floor(ih);

				// p, q and t are the floor, falling and rising channel values for the current
				// sector.
				p = b * (1.0f - s);
				q = b * (1.0f - s * f);
				t = b * (1.0f - s * (1.0f - f));

				// Worked example: h = 0.0837, s = 1, b = 1 gives ih of about 0.502, so sector 0, f
				// = 0.502 and t = 0.502. The result is 255, 128, 0.
				switch ((int)ih) {
					case 0:
						red = (int)(b * 255.0f + 0.5f);
						green = (int)(t * 255.0f + 0.5f);
						blue = (int)(p * 255.0f + 0.5f);
						break;
					case 1:
						red = (int)(q * 255.0f + 0.5f);
						green = (int)(b * 255.0f + 0.5f);
						blue = (int)(p * 255.0f + 0.5f);
						break;
					case 2:
						red = (int)(p * 255.0f + 0.5f);
						green = (int)(b * 255.0f + 0.5f);
						blue = (int)(t * 255.0f + 0.5f);
						break;
					case 3:
						red = (int)(p * 255.0f + 0.5f);
						green = (int)(q * 255.0f + 0.5f);
						blue = (int)(b * 255.0f + 0.5f);
						break;
					case 4:
						red = (int)(t * 255.0f + 0.5f);
						green = (int)(p * 255.0f + 0.5f);
						blue = (int)(b * 255.0f + 0.5f);
						break;
					case 5:
						red = (int)(b * 255.0f + 0.5f);
						green = (int)(p * 255.0f + 0.5f);
						blue = (int)(q * 255.0f + 0.5f);
						break;
				}
			}


			// Same packing as HSLColor, which requires each channel to be within 0..255.
			return (alpha << 24) | (red << 16) | (green << 8) | blue;
		}

		/// <summary>
		/// Converts HSB color values to an sRGB color
		/// </summary>
		/// <param name="ahsb">the AHSB values</param>
		/// <returns>an sRGB color which represents the equivalent color of the given HSB values</returns>
		public static int HSBtoRGB(float[] ahsb) {
			return HSBtoRGB(ahsb[0], ahsb[1], ahsb[2], ahsb[3]);
		}

		public bool Equals(HSBColor color) {
			// Components are compared exactly as floats, as in HSLColor.
			return this._a == color._a && this._h == color._h && this._s == color._s && this._b == color._b;
		}

		public override bool Equals(object o) {
			if (!(o is HSBColor)) return false;
			return Equals((HSBColor)o);
		}

		public override int GetHashCode() {
			// Same weighted sum as HSLColor, which keeps it consistent with Equals.
			return (int)((this._a * 1000) + (this._h * 100) + (this._s * 10) + this._b);
		}

		/// <summary>
		/// Converts the HSB color string representation to an HSBColor value
		/// </summary>
		/// <param name="value">The color in string form</param>
		/// <returns>An HSBColor value</returns>
		public static HSBColor Parse(string value) {
			NumberFormatInfo formatInfo = CultureInfo.InvariantCulture.NumberFormat;
			// Same text rules as HSLColor.Parse: three or four bytes, invariant culture, alpha
			// first when present.
			string[] vals = StringUtil.Split(value.Trim(), new char[] { ',' });
			if (vals.Length == 3 || vals.Length == 4) {
				byte alpha = 255, h, s, b;
				int offset = 0;
				if (vals.Length == 4) {
					alpha = byte.Parse(vals[offset++], formatInfo);
				}

				h = byte.Parse(vals[offset++], formatInfo);
				s = byte.Parse(vals[offset++], formatInfo);
				b = byte.Parse(vals[offset++], formatInfo);
					
				return HSBColor.FromAhsb(alpha / 255.0f, h / 255.0f, s / 255.0f, b / 255.0f);
			} else {
				throw new ArgumentException("Cannot convert string to an HSBColor");
			}
		}
	}

    /// <summary>
    /// Represents a color in one of several colorspaces
    /// </summary>
    [TypeConverter(typeof(GenericColorConverter))]
	internal struct GenericColor {
		/// <summary>
		/// The color value of the sRGB colorspace
		/// </summary>
		private Color _rgb;
		
		/// <summary>
		/// The color value of HSL colorspace
		/// </summary>
		private HSLColor _hsl;

		/// <summary>
		/// The color value of HSB colorspace
		/// </summary>
		private HSBColor _hsb;
		
		/// <summary>
		/// The colorspace of this color param.
		/// </summary>
		private ColorSpaceType _type;

		/// <summary>
		/// Creates a new color from an RGB Color value
		/// </summary>
		/// <param name="rgb">the sRGB color value</param>
		private GenericColor(Color rgb) {
			// All three representations are computed once here. Only the one the color was made
			// from is kept exactly as given. The others are derived from it through an 8-bit RGB
			// value and are approximate.
			this._rgb = rgb;
			this._hsl = HSLColor.FromColor(rgb);
			this._hsb = HSBColor.FromColor(rgb);
			this._type = ColorSpaceType.RGB;
		}

		/// <summary>
		/// Creates a new color from an HSB Color value
		/// </summary>
		/// <param name="hsb">the HSB color value</param>
		private GenericColor(HSBColor hsb) {
			// HSL is derived from the rounded RGB value, not directly from the HSB values.
			this._rgb = hsb.ToColor();
			this._hsl = HSLColor.FromColor(_rgb);
			this._hsb = hsb;
			this._type = ColorSpaceType.HSB;
		}

		/// <summary>
		/// Creates a new color from an HSL Color value
		/// </summary>
		/// <param name="hsl">the HSL color value</param>
		private GenericColor(HSLColor hsl) {
			// HSB is likewise derived from the truncated RGB value, not from the HSL values.
			this._rgb = hsl.ToColor();
			this._hsl = hsl;
			this._hsb = HSBColor.FromColor(_rgb);
			this._type = ColorSpaceType.HSL;
		}

		/// <summary>
		/// Creates a new color from an RGB Color value
		/// </summary>
		/// <param name="rgb">the sRGB color value</param>
		public static GenericColor FromColor(Color rgb) {
			return new GenericColor(rgb);
		}

		/// <summary>
		/// Creates a new color from an HSB Color value
		/// </summary>
		/// <param name="hsb">the HSB color value</param>
		public static GenericColor FromHSBColor(HSBColor hsb) {
			return new GenericColor(hsb);
		}

		/// <summary>
		/// Creates a new color from an HSL Color value
		/// </summary>
		/// <param name="hsl">the HSL color value</param>
		public static GenericColor FromHSLColor(HSLColor hsl) {
			return new GenericColor(hsl);
		}

		/// <summary>
		/// Gets the colorspace for this color value
		/// </summary>
		public ColorSpaceType ColorSpaceType {
			get { return this._type; }
		}

		/// <summary>
		/// Converts a generic color to a Color
		/// </summary>
		public static implicit operator Color(GenericColor color) {
			return color.ToColor();
		}

		/// <summary>
		/// Converts a generic color to an HSLColor
		/// </summary>
		public static implicit operator HSLColor(GenericColor color) {
			return color.ToHSLColor();
		}

		/// <summary>
		/// Converts a generic color to an HSBColor
		/// </summary>
		public static implicit operator HSBColor(GenericColor color) {
			return color.ToHSBColor();
		}

		/// <summary>
		/// converts this generic color value to an HSLColor value.  
		/// </summary>
		/// <returns>This generic color value, in an HSLColor value</returns>
		public HSLColor ToHSLColor() {
			return this._hsl;
		}

		/// <summary>
		/// converts this generic color value to an HSBColor value.  
		/// </summary>
		/// <returns>This generic color value, in an HSBColor value</returns>
		public HSBColor ToHSBColor() {
			return this._hsb;
		}

		/// <summary>
		/// Converts this generic color value to an RGB Color value.
		/// </summary>
		/// <returns>This generic color, as an RGB Color</returns>
		public Color ToColor() {
			return this._rgb;
		}

		/// <summary>
		/// Gets a component of the color
		/// </summary>
		/// <param name="type">The color component to retrieve</param>
		/// <returns>the value of the color component, in the range [0, 1]</returns>
		public float GetColorComponent(ColorComponentType type) {
			switch (type) {
				case ColorComponentType.Red:
					// Red, green and blue come in 1/255 steps because they are read from the 8-bit
					// RGB copy.
					return this.ToColor().R / 255.0f;
				case ColorComponentType.Green:
					return this.ToColor().G / 255.0f;
				case ColorComponentType.Blue:
					return this.ToColor().B / 255.0f;
				case ColorComponentType.Alpha:
					// Alpha and hue are always read from the HSL copy. For a color built from HSB,
					// that copy went through RGB, so the hue can differ slightly from the HSB hue
					// that was set.
					return this.ToHSLColor().A;
				case ColorComponentType.Hue:
					return this.ToHSLColor().H;
				case ColorComponentType.HSLSaturation:
					return this.ToHSLColor().S;
				case ColorComponentType.Luminance:
					return this.ToHSLColor().L;
				case ColorComponentType.HSBSaturation:
					return this.ToHSBColor().S;
				case ColorComponentType.Brightness:
					return this.ToHSBColor().B;
				default:
					return 0.0f;
			}
		}
		
		/// <summary>
		/// Sets a component of a color to a new color.
		/// </summary>
		/// <param name="type">the color component type</param>
		/// <param name="v">the color component value to set</param>
		/// <returns>the new color created when this component is changed</returns>
		public GenericColor SetColorComponent(ColorComponentType type, float v) {
			switch (type) {
				case ColorComponentType.Red:
				{
					Color c = this.ToColor();
					// The component is scaled by 255 and truncated, so 0.5 gives 127. A value
					// outside [0, 1] makes Color.FromArgb throw ArgumentException. The result is
					// always in the RGB colorspace.
					return GenericColor.FromColor(Color.FromArgb((int)c.A, (int)(v * 255), (int)c.G, (int)c.B));
				}
				case ColorComponentType.Green:
				{
					Color c = this.ToColor();
					return GenericColor.FromColor(Color.FromArgb((int)c.A, (int)c.R, (int)(v * 255), (int)c.B));
				}
				case ColorComponentType.Blue:
				{
					Color c = this.ToColor();
					return GenericColor.FromColor(Color.FromArgb((int)c.A, (int)c.R, (int)c.G, (int)(v * 255)));
				}
				case ColorComponentType.Alpha:
				{
					HSLColor hsl = this.ToHSLColor();
					// Changing alpha always yields a color in the HSL colorspace, whatever the
					// colorspace was before.
					return GenericColor.FromHSLColor(HSLColor.FromAhsl(v, hsl.H, hsl.S, hsl.L));
				}
				case ColorComponentType.Hue:
				{
					// Hue is changed in HSL only for HSL colors. RGB and HSB colors go through
					// HSB, so an RGB color becomes an HSB color.
					if(this.ColorSpaceType == ColorSpaceType.HSL) {
						HSLColor hsl = this.ToHSLColor();
						return GenericColor.FromHSLColor(HSLColor.FromAhsl(hsl.A, v, hsl.S, hsl.L));
					} else {
						HSBColor hsb = this.ToHSBColor();
						return GenericColor.FromHSBColor(HSBColor.FromAhsb(hsb.A, v, hsb.S, hsb.B));
					}
				}
				case ColorComponentType.HSLSaturation:
				{
					HSLColor hsl = this.ToHSLColor();
					return GenericColor.FromHSLColor(HSLColor.FromAhsl(hsl.A, hsl.H, v, hsl.L));
				}
				case ColorComponentType.Luminance:
				{
					HSLColor hsl = this.ToHSLColor();
					return GenericColor.FromHSLColor(HSLColor.FromAhsl(hsl.A, hsl.H, hsl.S, v));
				}
				case ColorComponentType.HSBSaturation:
				{
					HSBColor hsb = this.ToHSBColor();
					return GenericColor.FromHSBColor(HSBColor.FromAhsb(hsb.A, hsb.H, v, hsb.B));
				}
				case ColorComponentType.Brightness:
				{
					HSBColor hsb = this.ToHSBColor();
					return GenericColor.FromHSBColor(HSBColor.FromAhsb(hsb.A, hsb.H, hsb.S, v));
				}
				default:
					throw new ArgumentException("Bad Color Component");
			}
		}

		/// <summary>
		/// Checks to see if this color is equal to the specified color
		/// </summary>
		/// <param name="color">the color value to check</param>
		/// <returns>true if the colors are equal, or false if not.</returns>
		/// <remarks>two generic color values are equal if their colorspaces are the same and their color components are the same</remarks>
		public bool Equals(GenericColor color) {
			// Colors built in different colorspaces never compare equal, even when they show the
			// same RGB value, because only the source representation is compared.
			// ColorSelectionModel uses this to decide when to raise its event.
			if (this._type != color.ColorSpaceType) return false;
			
			switch (this._type) {
				case ColorSpaceType.RGB:
					return this._rgb.Equals(color._rgb);
				case ColorSpaceType.HSL:
					return this._hsl.Equals(color._hsl);
				case ColorSpaceType.HSB:
					return this._hsb.Equals(color._hsb);
				default:
					return false;
			}
		}

		/// <summary>
		/// Checks to see if this color is equal to the specified color
		/// </summary>
		/// <param name="o">the color value to check</param>
		/// <returns>true if the colors are equal, or false if not.</returns>
		/// <remarks>two generic color values are equal if their colorspaces are the same and their color components are the same</remarks>
		public override bool Equals(object o) {
			if (!(o is GenericColor)) return false;
		
			return Equals((GenericColor)o);
		}

		public override int GetHashCode() {
			// This hashes the same representation that Equals compares, so equal colors hash
			// alike.
			switch (this._type) {
				case ColorSpaceType.RGB:
					return this._rgb.GetHashCode();
				case ColorSpaceType.HSL:
					return this._hsl.GetHashCode();
				case ColorSpaceType.HSB:
					return this._hsb.GetHashCode();
				default:
					return 0;
			}
		}

		public override string ToString() {
			if (this._type == ColorSpaceType.RGB) {
				// RGB colors use ColorConverter's text, a color name or a component list, which
				// Parse reads back when there are no braces. Other colorspaces are written as a
				// label with braced values, for example "HSL { 21, 255, 128 }" for RGB 255, 128,
				// 0.
				ColorConverter cc = new ColorConverter();
				return cc.ConvertToString(this._rgb);
			} else {
				string label, values;
				if (this._type == ColorSpaceType.HSL) {
					label = "HSL";
					values = this._hsl.ToString();
				} else if (this._type == ColorSpaceType.HSB) {
					label = "HSB";
					values = this._hsb.ToString();
				} else {
					return "Unknown Color Model";
				}

				return label + " { " + values + " }";
			}
		}

		/// <summary>
		/// Converts the generic color string representation to a GenericColor value
		/// </summary>
		/// <param name="value">The color in string form</param>
		/// <returns>A GenericColor value</returns>
		public static GenericColor Parse(string value) {
			// A null value throws here.
			string trimmedVal = value.ToString().Trim();

			// since bracket ('{') is allowed a part of our string syntax, we will
			// first check to see if there is a bracket in this string value and then
			// try to parse the string.  
			// We MUST assume that if we do not see a bracket that we should try to use the
			// sRGB model.  
			int stringPos = 0;
			string colorModelType;
			int valueStart;
			int valueEnd;
			string valueString;

			// first, extract the color type.  If we can't find the bracket that means we have
			// been pass bad text or an sRGB colorspace value which is not delimited by brackets
			try {
				while (trimmedVal[stringPos] != '{') stringPos++;
			} catch (IndexOutOfRangeException) {
				// Scanning to the end without finding '{' lands here. The whole text is then read
				// as an RGB color, such as a color name, and text ColorConverter cannot read makes
				// it throw.
				ColorConverter cc = new ColorConverter();
				object o = cc.ConvertFrom(trimmedVal);
				if (o is Color) {
					return GenericColor.FromColor((Color)o);
				} else {
					throw new ArgumentException("Cannot convert to a GenericColor object");
				}
			}

			// The label is the trimmed text before the brace. It is matched case-sensitively
			// below.
			colorModelType = trimmedVal.Substring(0, stringPos).Trim();
			stringPos++;
			valueStart = stringPos;

			try {
				while (trimmedVal[stringPos] != '}') stringPos++;
			} catch (IndexOutOfRangeException) {
				// A '{' without a closing '}' is rejected.
				throw new ArgumentException("Cannot convert to a GenericColor object");
			}

			valueEnd = stringPos;

			// Any text after the closing brace is ignored.
			valueString = trimmedVal.Substring(valueStart, valueEnd - valueStart).Trim();
			
			// finally, we accounted for every character.  If we get to here, we have
			// managed to parse out the colormodel type, the values in the colorspace and ended up
			// on a closed bracket character which indicates the end of the value we are interested
			// in.  At this point, the colorModelType will hold the color colorspace of the value we
			// are parsing, and the valueString will hold the string identifying the color in its colormodel. 
			//
			// All we have to do now is pass the information off to the class which handles decoding
			// the value and we are done.
			switch (colorModelType) {
				case "HSL":
					return GenericColor.FromHSLColor(HSLColor.Parse(valueString));
				case "HSB":
					return GenericColor.FromHSBColor(HSBColor.Parse(valueString));
				default:
					// For any other label, the braced text is read as an RGB color through
					// ColorConverter.
					ColorConverter cc = new ColorConverter();
					object o = cc.ConvertFrom(valueString);
					if (o is Color) {
						return GenericColor.FromColor((Color)o);
					}
					
					break;
			}

			throw new ArgumentException("Cannot convert to a GenericColor object");
		}
	}

    /// <summary>
    /// Holds the selected color and raises ColorChanged when a different value is set. It starts as
    /// black in the RGB colorspace.
    /// </summary>
    internal class ColorSelectionModel {
		public event EventHandler ColorChanged;

        private GenericColor _color;

        public ColorSelectionModel()
			: this(GenericColor.FromColor(System.Drawing.Color.Black)) {
            // empty
        }

        public ColorSelectionModel(GenericColor color) {
            _color = color;
        }

        public GenericColor Color {
            get { return _color; }
            set {
                // This uses GenericColor.Equals, so setting the same visible color in another
                // colorspace still replaces it and raises the event.
                if (_color.Equals(value) == false) {
                    _color = value;
                    OnColorChanged();
                }
            }
        }

        /// <summary>
        /// Public so callers can raise the event without changing the color. The event arguments
        /// are passed as null, so handlers must not use them.
        /// </summary>
        public void OnColorChanged() {
            if (ColorChanged != null) {
                ColorChanged(this, null);
            }
        }
    }
}
