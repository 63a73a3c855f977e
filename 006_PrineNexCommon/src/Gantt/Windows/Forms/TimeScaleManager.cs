/*
 * Chooses the rows of a Gantt time scale header from how wide one unit of time is drawn.
 * AdjustRows calls ComputeRows, which loads eight date-format fragments from the string resources
 * on first use and dispatches on the scale's RowPolicy to a one-, two- or three-row builder. Each
 * builder measures the width of "W" in the scale's font, then walks from seconds toward centuries,
 * asking GetSizeOf how wide one unit is at the first visible time. It takes the first unit, count
 * and label format whose width clears a set multiple of that character width. The result replaces
 * the scale's rows unless the policy matched none of the three builders.
 */
namespace PrineNex.Common.Gantt.Windows.Forms {
	using System;
	using System.Drawing;
	using System.Drawing.Text;
	using System.Globalization;
	using System.Windows.Forms;

	using PrineNex.Common.Resources;
	using PrineNex.Common.Util;

	/// <summary>
	/// Has no instance state; the eight notation fields below are static, so every TimeScale shares
	/// them, and Initialize fills them.
	/// </summary>
	internal class TimeScaleManager {
		/// <summary>
		/// Format fragments read from the string resources. The builders concatenate them with
		/// literal patterns such as " \\'yy, " or " yyyy, " to form row labels. They stay null
		/// until Initialize runs.
		/// </summary>
		private static string shortHourNotation;
		private static string hourNotation;
		private static string hourMinuteNotation;
		private static string hourMinuteSecondNotation;
		private static string shortDayMonthNotation;
		private static string mediumDayMonthNotation;
		private static string longDayMonthNotation;
		private static string fullDayMonthNotation;

		/// <summary>
		/// Loads all eight fragments on first use. Only hourNotation is tested, so the fields are
		/// read together as a group, and later calls do nothing. ComputeRows calls it before any
		/// builder runs, so the builders read loaded fragments.
		/// </summary>
		private static void Initialize() {
			if (hourNotation == null) {
				IQResourceManager stringResources = IQResourceManager.StringResources;
				shortHourNotation = stringResources.GetString("TimeScale.shortHourNotationFormat");
				hourNotation = stringResources.GetString("TimeScale.hourNotationFormat");
				hourMinuteNotation = stringResources.GetString("TimeScale.hourMinuteNotationFormat");
				hourMinuteSecondNotation = stringResources.GetString("TimeScale.hourMinuteSecondNotationFormat");
				shortDayMonthNotation = stringResources.GetString("TimeScale.shortDayMonthNotationFormat");
				mediumDayMonthNotation = stringResources.GetString("TimeScale.mediumDayMonthNotationFormat");
				longDayMonthNotation = stringResources.GetString("TimeScale.longDayMonthNotationFormat");
				fullDayMonthNotation = stringResources.GetString("TimeScale.fullDayMonthNotationFormat");
			}
		}

		/// <summary>
		/// Private, so the class cannot be instantiated; every member is static.
		/// </summary>
		private TimeScaleManager() {}

		/// <summary>
		/// Recomputes the rows for the scale's current zoom and font and stores them through
		/// Rows.Set. ComputeRows returns null for a RowPolicy other than OneRow, TwoRows and
		/// ThreeRows, and in that case the existing rows are left unchanged.
		/// </summary>
		internal static void AdjustRows(TimeScale timeScale) {
			TimeScaleRow[] rows = ComputeRows(timeScale);
			if (rows != null) {
				timeScale.Rows.Set(rows);
			}
		}

		// Computes the time scale rows
		private static TimeScaleRow[] ComputeRows(TimeScale timeScale) {

			// Must come before the builders, because they read the notation fields directly.
			Initialize();
			switch (timeScale.RowPolicy) {
				case TimeScaleRowPolicy.OneRow: {
						return ComputeSingleRow(timeScale);
					}
				case TimeScaleRowPolicy.TwoRows: {
						return ComputeTwoRows(timeScale);
					}
				case TimeScaleRowPolicy.ThreeRows: {
						return ComputeThreeRows(timeScale);
					}
				// Returning null here tells AdjustRows to keep the current rows.
				default: {
						return null;
					}
			}
		}

		/// <summary>
		/// Builds the single row, which on its own has to place the date, so most of its labels
		/// carry the year (as 'yy or yyyy) along with the day, hour or month.
		/// </summary>
		private static TimeScaleRow[] ComputeSingleRow(TimeScale timeScale) {
			TimeScaleRow row;
			// The Graphics object is needed only to measure text. It is disposed when the using
			// block ends, before the row is returned.
			using (Graphics graphics = timeScale.CreateGraphics()) {
				// Compute the width of an average character
				float charWidth;
				
                // Measures with the same engine the control draws with: GDI+ MeasureString when
                // UseCompatibleTextRendering is set, and GDI TextRenderer otherwise. The two can
                // give different widths for the same font, and every threshold below is a multiple
                // of this width.
                if (timeScale.UseCompatibleTextRendering) {
                    charWidth = graphics.MeasureString("W", timeScale.Font).Width;
                } else {
                    charWidth = TextRenderer.MeasureText(graphics, "W", timeScale.Font).Width;
                }

				// Cascade from the finest unit to the coarsest. Each level measures one unit with
				// GetSizeOf and compares it with falling multiples of charWidth. The first test
				// passed picks the unit, the numeric count and the label format; if every test at
				// a level fails, the code drops to the next coarser unit. Example: with charWidth
				// 10 and a second 5 wide, the tests against 90, 18 and 6 fail and 5 > 3 holds, so
				// the row uses Second with count 30.
				float tickWidth = GetSizeOf(timeScale, TimeUnit.Second);
				if (tickWidth > 9 * charWidth) {
					row = new TimeScaleRow(TimeUnit.Second, shortDayMonthNotation + " \\'yy, " +
																	hourMinuteSecondNotation);
				}
				else if (tickWidth > 1.8 * charWidth) {
					row = new TimeScaleRow(TimeUnit.Second, 5, shortDayMonthNotation + " \\'yy, " +
																	hourMinuteSecondNotation);
				}
				else if (tickWidth > 0.6 * charWidth) {
					row = new TimeScaleRow(TimeUnit.Second, 15, shortDayMonthNotation + " \\'yy, " +
																	hourMinuteSecondNotation);
				}
				else if (tickWidth > 0.3 * charWidth) {
					row = new TimeScaleRow(TimeUnit.Second, 30, shortDayMonthNotation + " \\'yy, " +
																	hourMinuteSecondNotation);
				}
				else {
					// Reached only when a second is 0.3 character widths or narrower. Example:
					// with charWidth 10 and a minute 20 wide, the test against 80 fails and 20 >
					// 15 holds, so the count is 5.
					tickWidth = GetSizeOf(timeScale, TimeUnit.Minute);
					if (tickWidth > 8 * charWidth) {
						row = new TimeScaleRow(TimeUnit.Minute, 1, shortDayMonthNotation + " \\'yy, " +
																		hourMinuteNotation);
					}
					else if (tickWidth > 1.5 * charWidth) {
						row = new TimeScaleRow(TimeUnit.Minute, 5, shortDayMonthNotation + " \\'yy, " +
																		hourMinuteNotation);
					}
					else if (tickWidth > 0.5 * charWidth) {
						row = new TimeScaleRow(TimeUnit.Minute, 15, shortDayMonthNotation + " \\'yy, " +
																		hourMinuteNotation);
					}
					else if (tickWidth > 0.25 * charWidth) {
						row = new TimeScaleRow(TimeUnit.Minute, 30, shortDayMonthNotation + " \\'yy, " +
																		hourMinuteNotation);
					}
					else {
						// An hour wider than 7 character widths gets a row with no count; above 4
						// and 2 character widths the counts are 2 and 4.
						tickWidth = GetSizeOf(timeScale, TimeUnit.Hour);
						if (tickWidth > 8 * charWidth) {
							row = new TimeScaleRow(TimeUnit.Hour, shortDayMonthNotation + " \\'yy, " + hourNotation);
						}
						else if (tickWidth > 7 * charWidth) {
							row = new TimeScaleRow(TimeUnit.Hour, shortDayMonthNotation + " \\'yy, " + hourNotation);
						}
						else if (tickWidth > 4 * charWidth) {
							row = new TimeScaleRow(TimeUnit.Hour, 2, shortDayMonthNotation + " \\'yy, " + hourNotation);
						}
						else if (tickWidth > 2 * charWidth) {
							row = new TimeScaleRow(TimeUnit.Hour, 4, shortDayMonthNotation + " \\'yy, " + hourNotation);
						}
						else {
							// From half days on, width picks between the long, medium and short
							// day-month fragments instead of a count, so a wider slot shows a
							// fuller label.
							tickWidth = GetSizeOf(timeScale, TimeUnit.HalfDay);
							if (tickWidth > 12 * charWidth) {
								row = new TimeScaleRow(TimeUnit.HalfDay, longDayMonthNotation + " TTT, \\'yy");
							}
							else if (tickWidth > 8 * charWidth) {
								row = new TimeScaleRow(TimeUnit.HalfDay, mediumDayMonthNotation + " TTT, \\'yy");
							}
							else if (tickWidth > 6 * charWidth) {
								row = new TimeScaleRow(TimeUnit.HalfDay, shortDayMonthNotation + " TTT, \\'yy");
							}
							else {
								tickWidth = GetSizeOf(timeScale, TimeUnit.Day);
								if (tickWidth > 10 * charWidth) {
									row = new TimeScaleRow(TimeUnit.Day, longDayMonthNotation + ", \\'yy");
								}
								else if (tickWidth > 7 * charWidth) {
									row = new TimeScaleRow(TimeUnit.Day, mediumDayMonthNotation + ", \\'yy");
								}
								else if (tickWidth > 5 * charWidth) {
									row = new TimeScaleRow(TimeUnit.Day, shortDayMonthNotation + ", \\'yy");
								}
								else {
									// Each of weeks and months has two fixed patterns. Quarter and
									// half-year are then tried once each, at 6 character widths,
									// before years.
									tickWidth = GetSizeOf(timeScale, TimeUnit.Week);
									if (tickWidth > 10 * charWidth) {
										row = new TimeScaleRow(TimeUnit.Week, "MMMM yyyy WWW");
									}
									else if (tickWidth > 6 * charWidth) {
										row = new TimeScaleRow(TimeUnit.Week, "MMM \\'yy WW");
									}
									else {
										tickWidth = GetSizeOf(timeScale, TimeUnit.Month);
										if (tickWidth > 7 * charWidth) {
											row = new TimeScaleRow(TimeUnit.Month, "MMMM yyyy");
										}
										else if (tickWidth > 5 * charWidth) {
											row = new TimeScaleRow(TimeUnit.Month, "MMM yyyy");
										}
										else if (GetSizeOf(timeScale, TimeUnit.Quarter) > 6 * charWidth) {
											row = new TimeScaleRow(TimeUnit.Quarter, "QQQ, yyyy");
										}
										else if (GetSizeOf(timeScale, TimeUnit.HalfYear) > 6 * charWidth) {
											row = new TimeScaleRow(TimeUnit.HalfYear, "YYY, yyyy");
										}
										else {
											// Final level: years, then decades and centuries as a
											// year shrinks to a fraction of a character. Example:
											// with charWidth 10 and a year 5 wide, the tests
											// against 40 and 20 fail and 5 > 4 holds, so Decade is
											// used. A year 0.3 wide also fails against 0.5 and
											// lands on Century with count 10.
											tickWidth = GetSizeOf(timeScale, TimeUnit.Year);
											if (tickWidth > 4 * charWidth) {
												row = new TimeScaleRow(TimeUnit.Year, "yyyy");
											}
											else if (tickWidth > 2 * charWidth) {
												row = new TimeScaleRow(TimeUnit.Year, 2, "yyyy");
											}
											else if (tickWidth > 0.4 * charWidth) {
												row = new TimeScaleRow(TimeUnit.Decade);
											}
											else if (tickWidth > 0.05 * charWidth) {
												row = new TimeScaleRow(TimeUnit.Century);
											}
											else {
												row = new TimeScaleRow(TimeUnit.Century, 10, "yyyy");
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Applied after the cascade so every branch gets it. Every branch assigns row, so it
			// is always set here.
			row.TextAlign = StringAlignment.Near;
			return new TimeScaleRow[]{row};
		}

		/// <summary>
		/// Builds a pair of rows. rows[0] is the coarser band with the fuller date context, and
		/// rows[1] holds the finer ticks with short labels such as "%s", "%m" or "MM". In every
		/// branch, rows[0] spans at least as much time as rows[1].
		/// </summary>
		private static TimeScaleRow[] ComputeTwoRows(TimeScale timeScale) {
			TimeScaleRow[] rows = new TimeScaleRow[2];
			using (Graphics graphics = timeScale.CreateGraphics()) {
				// Compute the width of an average character
				float charWidth;
				if (timeScale.UseCompatibleTextRendering) {
					charWidth = graphics.MeasureString("W", timeScale.Font).Width;
				} else {
					charWidth = TextRenderer.MeasureText(graphics, "W", timeScale.Font).Width;
				}
				// Uses the same measuring and cascade scheme as ComputeSingleRow, but one test
				// decides both rows. Example: with charWidth 8 and a second 20 wide, 20 > 16
				// holds, giving minutes over seconds. A second 10 wide fails that test; if a
				// minute then measures 300, 300 > 256 holds, giving minutes over 5-second ticks.
				float tickWidth = GetSizeOf(timeScale, TimeUnit.Second);
				if (tickWidth > 2 * charWidth) {
					rows[0] = new TimeScaleRow(TimeUnit.Minute, fullDayMonthNotation + " yyyy, " + hourMinuteNotation);
					rows[1] = new TimeScaleRow(TimeUnit.Second, "%s");
				}
				else {
					tickWidth = GetSizeOf(timeScale, TimeUnit.Minute);
					if (tickWidth > 32 * charWidth) {
						rows[0] = new TimeScaleRow(TimeUnit.Minute, fullDayMonthNotation + " yyyy, " + hourMinuteNotation);
						rows[1] = new TimeScaleRow(TimeUnit.Second, 5, "%s");
					}
					else if (tickWidth > 16 * charWidth) {	// Average with normal font
						rows[0] = new TimeScaleRow(TimeUnit.Minute, fullDayMonthNotation + " yyyy, " + hourMinuteNotation);
						rows[1] = new TimeScaleRow(TimeUnit.Second, 15, "%s");
					}
					else if (tickWidth > 2 * charWidth) {	// Average with normal font
						rows[0] = new TimeScaleRow(TimeUnit.Hour, fullDayMonthNotation + " yyyy, " + hourNotation);
						rows[1] = new TimeScaleRow(TimeUnit.Minute, "%m");
					}
					else {
						// Example: with charWidth 8 and an hour 100 wide, the tests against 256
						// and 112 fail and 100 > 80 holds. The upper row then switches to the
						// medium day-month fragment with 'yy, and the lower row shows 15-minute
						// ticks.
						tickWidth = GetSizeOf(timeScale, TimeUnit.Hour);
						if (tickWidth > 32 * charWidth) {
							rows[0] = new TimeScaleRow(TimeUnit.Hour, fullDayMonthNotation + " yyyy, " + hourNotation);
							rows[1] = new TimeScaleRow(TimeUnit.Minute, 5, "%m");
						}
						else if (tickWidth > 14 * charWidth) {
							rows[0] = new TimeScaleRow(TimeUnit.Hour, fullDayMonthNotation + " yyyy, " + hourNotation);
							rows[1] = new TimeScaleRow(TimeUnit.Minute, 15, "%m");
						}
						else if (tickWidth > 10 * charWidth) {
							rows[0] = new TimeScaleRow(TimeUnit.Hour, mediumDayMonthNotation + " \\'yy, " + hourNotation);
							rows[1] = new TimeScaleRow(TimeUnit.Minute, 15, "%m");
						}
						else if (tickWidth > 3 * charWidth) {
							rows[0] = new TimeScaleRow(TimeUnit.Day, fullDayMonthNotation + ", yyyy");
							rows[1] = new TimeScaleRow(TimeUnit.Hour, hourNotation);
						}
						else {
							// As a day narrows, the lower row moves from 4-hour ticks to half
							// days, then to days, and the upper row moves from the day to the
							// month. Week is tried once, at 3 character widths, before months.
							tickWidth = GetSizeOf(timeScale, TimeUnit.Day);
							if (tickWidth > 16 * charWidth)	{	// Average with normal font
								rows[0] = new TimeScaleRow(TimeUnit.Day, fullDayMonthNotation + ", yyyy");
								rows[1] = new TimeScaleRow(TimeUnit.Hour, 4, hourNotation);
							}
							else if (tickWidth > 12 * charWidth) {
								rows[0] = new TimeScaleRow(TimeUnit.Day, longDayMonthNotation + ", yyyy");
								rows[1] = new TimeScaleRow(TimeUnit.HalfDay, "TTT");
							}
							else if (tickWidth > 7 * charWidth) {
								rows[0] = new TimeScaleRow(TimeUnit.Day, mediumDayMonthNotation + ", yy");
								rows[1] = new TimeScaleRow(TimeUnit.HalfDay, "TTT");
							}
							else if (tickWidth > 5 * charWidth) {	// Average with normal font
								rows[0] = new TimeScaleRow(TimeUnit.Day, shortDayMonthNotation + ", yy");
								rows[1] = new TimeScaleRow(TimeUnit.HalfDay, "TTT");
							}
							else if (tickWidth > 4 * charWidth) {
								rows[0] = new TimeScaleRow(TimeUnit.Month, "MMMM yyyy");
								rows[1] = new TimeScaleRow(TimeUnit.Day, "ddd dd");
							}
							else if (tickWidth > 2 * charWidth) {
								rows[0] = new TimeScaleRow(TimeUnit.Month, "MMMM yyyy");
								rows[1] = new TimeScaleRow(TimeUnit.Day);
							}
							else if (GetSizeOf(timeScale, TimeUnit.Week) > 3 * charWidth) {
								rows[0] = new TimeScaleRow(TimeUnit.Month, "MMMM yyyy");
								rows[1] = new TimeScaleRow(TimeUnit.Week);
							}
							else {
								// Months: the upper row is a quarter or a half-year, and the month
								// label shrinks from "MMMM" to "MMM" to "MM" as the width falls.
								tickWidth = GetSizeOf(timeScale, TimeUnit.Month);
								if (tickWidth > 6 * charWidth)	{
									rows[0] = new TimeScaleRow(TimeUnit.Quarter, "QQQ, yyyy");
									rows[1] = new TimeScaleRow(TimeUnit.Month, "MMMM");
								}
								else if (tickWidth > 3 * charWidth) {	// Average with normal font
									rows[0] = new TimeScaleRow(TimeUnit.Quarter, "QQQ, yyyy");
									rows[1] = new TimeScaleRow(TimeUnit.Month, "MMM");
								}
								else if (tickWidth > 2 * charWidth)	{
									rows[0] = new TimeScaleRow(TimeUnit.HalfYear, "YYY, yyyy");
									rows[1] = new TimeScaleRow(TimeUnit.Month, "MM");
								}
								else {
									// Years: the counts on both rows grow as the year narrows.
									// Example: with charWidth 10 and a year 1 wide, the tests
									// against 70, 35, 20, 8, 4 and 2 all fail and 1 > 0.4 holds,
									// so the result is Century over Decade with count 5 and "yy".
									tickWidth = GetSizeOf(timeScale, TimeUnit.Year);
									if (tickWidth > 7 * charWidth) {
										rows[0] = new TimeScaleRow(TimeUnit.Year, "yyyy");
										rows[1] = new TimeScaleRow(TimeUnit.Quarter);
									}
									else if (tickWidth > 3.5 * charWidth) {
										rows[0] = new TimeScaleRow(TimeUnit.Year, "yyyy");
										rows[1] = new TimeScaleRow(TimeUnit.HalfYear);
									}
									else if (tickWidth > 2 * charWidth) {
										rows[0] = new TimeScaleRow(TimeUnit.Year, 5, "yyyy");
										rows[1] = new TimeScaleRow(TimeUnit.Year, "yy");
									}
									else if (tickWidth > 0.8 * charWidth) {
										rows[0] = new TimeScaleRow(TimeUnit.Year, 10, "yyyy");
										rows[1] = new TimeScaleRow(TimeUnit.Year, 5, "yy");
									}
									else if (tickWidth > 0.4 * charWidth) {
										rows[0] = new TimeScaleRow(TimeUnit.Year, 25, "yyyy");
										rows[1] = new TimeScaleRow(TimeUnit.Year, 5, "yy");
									}
									else if (tickWidth > 0.2 * charWidth) {
										rows[0] = new TimeScaleRow(TimeUnit.Decade, 5);
										rows[1] = new TimeScaleRow(TimeUnit.Decade, "yy");
									}
									else if (tickWidth > 0.04 * charWidth) {
										rows[0] = new TimeScaleRow(TimeUnit.Century);
										rows[1] = new TimeScaleRow(TimeUnit.Decade, 5, "yy");
									}
									else if (tickWidth > 0.015 * charWidth)	{
										rows[0] = new TimeScaleRow(TimeUnit.Century, 10, "yyyy");
										rows[1] = new TimeScaleRow(TimeUnit.Century, 2, "yyyy");
									}
									else {
										rows[0] = new TimeScaleRow(TimeUnit.Century, 10, "yyyy");
										rows[1] = new TimeScaleRow(TimeUnit.Century, 5, "yyyy");
										rows[1].TruncateLabels = false;
									}
								}
							}
						}
					}
				}
			}
			// Upper-row labels are aligned Near within their slot, and the finer lower-row labels
			// are centered.
			rows[0].TextAlign =	StringAlignment.Near;
			rows[1].TextAlign = StringAlignment.Center;
			return rows;
		}

		/// <summary>
		/// Builds three bands, coarsest first. In every branch rows[0] spans at least as much time
		/// as rows[1], and rows[1] at least as much as rows[2]. The cascade tests the finest row's
		/// unit, mostly at the same breakpoints as ComputeTwoRows.
		/// </summary>
		private static TimeScaleRow[] ComputeThreeRows(TimeScale timeScale) {
			TimeScaleRow[] rows = new TimeScaleRow[3];
			using (Graphics graphics = timeScale.CreateGraphics()) {
				// Compute the width of an average character
				float charWidth;
				if (timeScale.UseCompatibleTextRendering) {
					charWidth = graphics.MeasureString("W", timeScale.Font).Width;
				} else {
					charWidth = TextRenderer.MeasureText(graphics, "W", timeScale.Font).Width;
				}
				// Measures with the same rendering rule as the other builders. Example: with
				// charWidth 8, if a second is too narrow and an hour measures 50, the tests
				// against 256, 112 and 80 fail and 50 > 16 holds. That gives Day, then HalfDay,
				// then Hour with the short hour fragment.
				float tickWidth = GetSizeOf(timeScale, TimeUnit.Second);
				if (tickWidth > 2 * charWidth) {
					rows[0] = new TimeScaleRow(TimeUnit.Hour, fullDayMonthNotation + " yyyy, " + hourNotation);
					rows[1] = new TimeScaleRow(TimeUnit.Minute, hourMinuteNotation);
					rows[2] = new TimeScaleRow(TimeUnit.Second, "%s");
				}
				else {
					tickWidth = GetSizeOf(timeScale, TimeUnit.Minute);
					if (tickWidth > 32 * charWidth) {
						rows[0] = new TimeScaleRow(TimeUnit.Hour, fullDayMonthNotation + " yyyy, " + hourNotation);
						rows[1] = new TimeScaleRow(TimeUnit.Minute, hourMinuteNotation);
						rows[2] = new TimeScaleRow(TimeUnit.Second, 5, "%s");
					}
					else if (tickWidth > 16 * charWidth) {	// Average with normal font
						rows[0] = new TimeScaleRow(TimeUnit.Hour, fullDayMonthNotation + " yyyy, " + hourNotation);
						rows[1] = new TimeScaleRow(TimeUnit.Minute, hourMinuteNotation);
						rows[2] = new TimeScaleRow(TimeUnit.Second, 15, "%s");
					}
					else if (tickWidth > 2 * charWidth) { // Average with normal font
						rows[0] = new TimeScaleRow(TimeUnit.HalfDay, fullDayMonthNotation + " yyyy, TTT");
						rows[1] = new TimeScaleRow(TimeUnit.Hour, hourNotation);
						rows[2] = new TimeScaleRow(TimeUnit.Minute, "%m");
					}
					else {
						tickWidth = GetSizeOf(timeScale, TimeUnit.Hour);
						if (tickWidth > 32 * charWidth)	{
							rows[0] = new TimeScaleRow(TimeUnit.HalfDay, fullDayMonthNotation + " yyyy, TTT");
							rows[1] = new TimeScaleRow(TimeUnit.Hour, hourNotation);
							rows[2] = new TimeScaleRow(TimeUnit.Minute, 5, "%m");
						}
						else if (tickWidth > 14 * charWidth) {
							rows[0] = new TimeScaleRow(TimeUnit.HalfDay, fullDayMonthNotation + " yyyy, TTT");
							rows[1] = new TimeScaleRow(TimeUnit.Hour, hourNotation);
							rows[2] = new TimeScaleRow(TimeUnit.Minute, 15, "%m");
						}
						else if (tickWidth > 10 * charWidth) {
							rows[0] = new TimeScaleRow(TimeUnit.HalfDay, fullDayMonthNotation + " yyyy, TTT");
							rows[1] = new TimeScaleRow(TimeUnit.Hour, hourNotation);
							rows[2] = new TimeScaleRow(TimeUnit.Minute, 15, "%m");
						}
						else if (tickWidth > 2 * charWidth) {
							rows[0] = new TimeScaleRow(TimeUnit.Day, fullDayMonthNotation + ", yyyy");
							rows[1] = new TimeScaleRow(TimeUnit.HalfDay, "TTT");
							rows[2] = new TimeScaleRow(TimeUnit.Hour, shortHourNotation);
						}
						else {
							// Between 5 and 14 character widths per day, the top row becomes the
							// week, and the day label shrinks from the full to the medium to the
							// short day-month fragment.
							tickWidth = GetSizeOf(timeScale, TimeUnit.Day);
							if (tickWidth > 14 * charWidth) {
								rows[0] = new TimeScaleRow(TimeUnit.Day, fullDayMonthNotation + ", yyyy");
								rows[1] = new TimeScaleRow(TimeUnit.HalfDay, "TTT");
								rows[2] = new TimeScaleRow(TimeUnit.Hour, 4, shortHourNotation);
							}
							else if (tickWidth > 12 * charWidth) {	// Average with normal font
								rows[0] = new TimeScaleRow(TimeUnit.Week, "WWW, yyyy");
								rows[1] = new TimeScaleRow(TimeUnit.Day, fullDayMonthNotation);
								rows[2] = new TimeScaleRow(TimeUnit.HalfDay, "TTT");
							}
							else if (tickWidth > 7 * charWidth) {
								rows[0] = new TimeScaleRow(TimeUnit.Week, "WWW, yyyy");
								rows[1] = new TimeScaleRow(TimeUnit.Day, mediumDayMonthNotation);
								rows[2] = new TimeScaleRow(TimeUnit.HalfDay, "TTT");
							}
							else if (tickWidth > 5 * charWidth) {
								rows[0] = new TimeScaleRow(TimeUnit.Week, "WWW, yyyy");
								rows[1] = new TimeScaleRow(TimeUnit.Day, shortDayMonthNotation);
								rows[2] = new TimeScaleRow(TimeUnit.HalfDay, "TTT");
							}
							else if (tickWidth > 4 * charWidth) {
								rows[0] = new TimeScaleRow(TimeUnit.Quarter, "QQQ, yyyy");
								rows[1] = new TimeScaleRow(TimeUnit.Month, "MMMM yyyy");
								rows[2] = new TimeScaleRow(TimeUnit.Day, "ddd dd");
							}
							else if (tickWidth > 2 * charWidth) {
								rows[0] = new TimeScaleRow(TimeUnit.Quarter, "QQQ, yyyy");
								rows[1] = new TimeScaleRow(TimeUnit.Month, "MMMM yyyy");
								rows[2] = new TimeScaleRow(TimeUnit.Day);
							}
							else if (GetSizeOf(timeScale, TimeUnit.Week) > 3 * charWidth) {
								rows[0] = new TimeScaleRow(TimeUnit.Quarter, "QQQ, yyyy");
								rows[1] = new TimeScaleRow(TimeUnit.Month, "MMMM yyyy");
								rows[2] = new TimeScaleRow(TimeUnit.Week);
							}
							else {
								// Months sit under a half-year and quarter pair until a month
								// falls to 2 character widths or less; above that last threshold
								// the top row becomes the year.
								tickWidth = GetSizeOf(timeScale, TimeUnit.Month);
								if (tickWidth > 6 * charWidth) {
									rows[0] = new TimeScaleRow(TimeUnit.HalfYear, "YYY, yyyy");
									rows[1] = new TimeScaleRow(TimeUnit.Quarter, "QQQ, yyyy");
									rows[2] = new TimeScaleRow(TimeUnit.Month, "MMMM");
								}
								else if (tickWidth > 3 * charWidth) {	// Average with normal font
									rows[0] = new TimeScaleRow(TimeUnit.HalfYear, "YYY, yyyy");
									rows[1] = new TimeScaleRow(TimeUnit.Quarter, "QQQ, yyyy");
									rows[2] = new TimeScaleRow(TimeUnit.Month, "MMM");
								}
								else if (tickWidth > 2 * charWidth) {
									rows[0] = new TimeScaleRow(TimeUnit.Year, "yyyy");
									rows[1] = new TimeScaleRow(TimeUnit.HalfYear, "YYY, yyyy");
									rows[2] = new TimeScaleRow(TimeUnit.Month, "MM");
								}
								else {
									// Example: with charWidth 10 and a year 10 wide, the tests
									// against 70, 35 and 20 fail and 10 > 8 holds. The result is
									// 40-year, 10-year and 5-year bands, with "yy" on the bottom
									// row.
									tickWidth = GetSizeOf(timeScale, TimeUnit.Year);
									if (tickWidth > 7 * charWidth)	{
										rows[0] = new TimeScaleRow(TimeUnit.Year, 5, "yyyy");
										rows[1] = new TimeScaleRow(TimeUnit.Year, "yyyy");
										rows[2] = new TimeScaleRow(TimeUnit.Quarter);
									}
									else if (tickWidth > 3.5 * charWidth) {
										rows[0] = new TimeScaleRow(TimeUnit.Year, 5, "yyyy");
										rows[1] = new TimeScaleRow(TimeUnit.Year, "yyyy");
										rows[2] = new TimeScaleRow(TimeUnit.HalfYear);
									}
									else if (tickWidth > 2 * charWidth) {
										rows[0] = new TimeScaleRow(TimeUnit.Year, 20, "yyyy");
										rows[1] = new TimeScaleRow(TimeUnit.Year, 5, "yyyy");
										rows[2] = new TimeScaleRow(TimeUnit.Year, "yy");
									}
									else if (tickWidth > 0.8 * charWidth) {
										rows[0] = new TimeScaleRow(TimeUnit.Year, 40, "yyyy");
										rows[1] = new TimeScaleRow(TimeUnit.Year, 10, "yyyy");
										rows[2] = new TimeScaleRow(TimeUnit.Year, 5, "yy");
									}
									else if (tickWidth > 0.4 * charWidth) {
										rows[0] = new TimeScaleRow(TimeUnit.Year, 100, "yyyy");
										rows[1] = new TimeScaleRow(TimeUnit.Year, 25, "yyyy");
										rows[2] = new TimeScaleRow(TimeUnit.Year, 5, "yy");
									}
									else if (tickWidth > 0.2 * charWidth) {
										rows[0] = new TimeScaleRow(TimeUnit.Decade, 20);
										rows[1] = new TimeScaleRow(TimeUnit.Decade, 5);
										rows[2] = new TimeScaleRow(TimeUnit.Decade, "yy");
									}
									else if (tickWidth > 0.04 * charWidth) {
										rows[0] = new TimeScaleRow(TimeUnit.Century, 4);
										rows[1] = new TimeScaleRow(TimeUnit.Century);
										rows[2] = new TimeScaleRow(TimeUnit.Decade, 5, "yy");
									}
									else if (tickWidth > 0.015 * charWidth) {
										rows[0] = new TimeScaleRow(TimeUnit.Century, 40, "yyyy");
										rows[1] = new TimeScaleRow(TimeUnit.Century, 10, "yyyy");
										rows[2] = new TimeScaleRow(TimeUnit.Century, 2, "yyyy");
									}
									else {
										rows[0] = new TimeScaleRow(TimeUnit.Century, 40, "yyyy");
										rows[1] = new TimeScaleRow(TimeUnit.Century, 10, "yyyy");
										rows[2] = new TimeScaleRow(TimeUnit.Century, 5, "yyyy");
										rows[2].TruncateLabels = false;
									}
								}
							}
						}
					}
				}
			}
			// The two upper rows are aligned Near and the bottom row Center, which matches the
			// split in ComputeTwoRows.
			rows[0].TextAlign = StringAlignment.Near;
			rows[1].TextAlign = StringAlignment.Near;
			rows[2].TextAlign = StringAlignment.Center;
			return rows;
		}

		/// <summary>
		/// Returns how wide one unit is near the current view. t0 is the time the timeline's
		/// GetNextTime gives for FirstVisibleTime, t1 is t0 plus one unit on the current culture's
		/// calendar, and GetUnits measures the span between them. For units of varying length, such
		/// as Month or Year, t1 - t0 depends on t0, so the result is tied to the view's first
		/// visible time.
		/// </summary>
		private static float GetSizeOf(TimeScale timeScale, TimeUnit unit) {
			DateTime t0 = timeScale.TimeLine.GetNextTime(timeScale.FirstVisibleTime);
			DateTime t1 = TimeUtil.AddTimeUnit(CultureInfo.CurrentCulture.DateTimeFormat.Calendar, t0, unit, 1);
			// Converted to float so the builders can compare it directly with charWidth multiples.
			return (float) timeScale.TimeLine.GetUnits(t0, t1);
		}
	}
}
