/*
 * Drives the calendar panel on the map screen, which shows the season, climate, date and time, and
 * a 30-cell board with climate icons for the next few days. Init must run first: it takes the
 * MapScene, builds the day-cell array and subscribes to the map's DATETIME_UPDATE and TIME_UPDATE
 * events, which keep the header labels current. Show fills in the board and the panel's own
 * SHOW_CALENDAR event clears it. Climate comes from the map's per-day read of six climate byte
 * arrays: index 5 of the result gives a climate directly, and the other entries are compared to
 * pick one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Game.GameBundle.Scene;
using Game.OtherBundle.DataModel;
using Service;


namespace Game.GameBundle.UI
{
	public class CalendarPanel : BaseUI.BaseUIPanel
	{

		[BaseUI.UIPath("Board/Calendar")]
		private GameObject mCalendar;
		[BaseUI.UIPath("Board/Calendar/SeasonButton")]
		private GameObject mSeasonButton;
		[BaseUI.UIPath("Board/Calendar/SeasonButton/Background")]
		private Image mSeasonBackground;
		[BaseUI.UIPath("Board/Calendar/SeasonButton/Text")]
		private Text mSeasonTxt;
		[BaseUI.UIPath("Board/Calendar/ClimateButton")]
		private GameObject mClimateButton;
		[BaseUI.UIPath("Board/Calendar/ClimateButton/Background")]
		private Image mClimateBackground;
		[BaseUI.UIPath("Board/Calendar/ClimateButton/Text")]
		private Text mClimateTxt;
		[BaseUI.UIPath("Board/Calendar/TimeButton")]
		private GameObject mTimeButton;
		[BaseUI.UIPath("Board/Calendar/TimeButton/Text")]
		private Text mTimeTxt;
		[BaseUI.UIPath("Board/BG")]
		private Image mBGImage;
		[BaseUI.UIPath("Board/day (1)")]
		private GameObject mDay1;
		[BaseUI.UIPath("Board/day (2)")]
		private GameObject mDay2;
		[BaseUI.UIPath("Board/day (3)")]
		private GameObject mDay3;
		[BaseUI.UIPath("Board/day (4)")]
		private GameObject mDay4;
		[BaseUI.UIPath("Board/day (5)")]
		private GameObject mDay5;
		[BaseUI.UIPath("Board/day (6)")]
		private GameObject mDay6;
		[BaseUI.UIPath("Board/day (7)")]
		private GameObject mDay7;
		[BaseUI.UIPath("Board/day (8)")]
		private GameObject mDay8;
		[BaseUI.UIPath("Board/day (9)")]
		private GameObject mDay9;
		[BaseUI.UIPath("Board/day (10)")]
		private GameObject mDay10;
		[BaseUI.UIPath("Board/day (11)")]
		private GameObject mDay11;
		[BaseUI.UIPath("Board/day (12)")]
		private GameObject mDay12;
		[BaseUI.UIPath("Board/day (13)")]
		private GameObject mDay13;
		[BaseUI.UIPath("Board/day (14)")]
		private GameObject mDay14;
		[BaseUI.UIPath("Board/day (15)")]
		private GameObject mDay15;
		[BaseUI.UIPath("Board/day (16)")]
		private GameObject mDay16;
		[BaseUI.UIPath("Board/day (17)")]
		private GameObject mDay17;
		[BaseUI.UIPath("Board/day (18)")]
		private GameObject mDay18;
		[BaseUI.UIPath("Board/day (19)")]
		private GameObject mDay19;
		[BaseUI.UIPath("Board/day (20)")]
		private GameObject mDay20;
		[BaseUI.UIPath("Board/day (21)")]
		private GameObject mDay21;
		[BaseUI.UIPath("Board/day (22)")]
		private GameObject mDay22;
		[BaseUI.UIPath("Board/day (23)")]
		private GameObject mDay23;
		[BaseUI.UIPath("Board/day (24)")]
		private GameObject mDay24;
		[BaseUI.UIPath("Board/day (25)")]
		private GameObject mDay25;
		[BaseUI.UIPath("Board/day (26)")]
		private GameObject mDay26;
		[BaseUI.UIPath("Board/day (27)")]
		private GameObject mDay27;
		[BaseUI.UIPath("Board/day (28)")]
		private GameObject mDay28;
		[BaseUI.UIPath("Board/day (29)")]
		private GameObject mDay29;
		[BaseUI.UIPath("Board/day (30)")]
		private GameObject mDay30;

		/// <summary>
		/// Day cells in board order, so day-of-month d maps to index d-1; it is built in Init, and
		/// OnOpenPanel and OnClosePanel depend on it existing.
		/// </summary>
		private GameObject[] mDayBroad;
		private MainMenuPanel mMainMenu;
		private MapScene mMap;
		public CalendarPanel mCalendarPan;

		public override void Create()
		{

		}

		/// <summary>
		/// The day array has to be built here, before any Show or hide event can run, because both
		/// of those index into it.
		/// </summary>
		public override void Init(object[] arguments)
		{
			 mMap = GetScene<MapScene>();

			//set hide event
			AddListener((int)MapEvent.SHOW_CALENDAR, OnHidePanel);
			//set panel variable
			mDayBroad = new GameObject[30]{mDay1,mDay2,mDay3,mDay4,mDay5,mDay6,mDay7,mDay8,mDay9,mDay10,mDay11,mDay12,mDay13,mDay14,mDay15,mDay16,
				mDay17,mDay18,mDay19,mDay20,mDay21,mDay22,mDay23,mDay24,mDay25,mDay26,mDay27,mDay28,mDay29,mDay30};
			// These handlers fire on the MapScene's own dispatcher, not the panel's, which is why
			// they go through mMap.
			mMap.AddListener((int)MapEvent.DATETIME_UPDATE, OnDatetimeUpdate);
			mMap.AddListener((int)MapEvent.TIME_UPDATE, OnTimeUpdate);
		}

		//update time
		public void OnTimeUpdate(int evt, object[] arguments)
		{
			// Expects hour then minute as boxed ints; each is left-padded to two digits, so 9 and
			// 5 display as "09:05".
			int hour = (int)arguments[0];
			int minute = (int)arguments[1];
			mTimeTxt.text = hour.ToString().PadLeft(2, '0')+":"+minute.ToString().PadLeft(2, '0');;
		}

		//update season, climate, date and time
		public void OnDatetimeUpdate(int evt, object[] arguments)
		{
			// Arguments arrive as month, day, hour, minute, all boxed ints; a different order or
			// type makes the casts throw.
			int m = (int)arguments[0];
			int d = (int)arguments[1];
			int h = (int)arguments[2];
			int mi = (int)arguments[3];
			//update season
			string season = mCalendarPan.GetSeasonString(m);
			// The sprite name is built from the lowercased season, so month 5 gives "Summer" and
			// loads "icon_season_summer".
			mSeasonBackground.sprite = Service.UIResource.Instance.GetInterfaceSprite("icon_season_"+season.ToLower());
			mSeasonTxt.text = season;
			//update climate ex sunshine rain fall snow
			byte[][] data = mMap.getClimateData();
			// The day of month selects the row, and the six climate arrays are passed in the order
			// getClimateData returns them; element 5 of the result is cast straight to a climate
			// value.
			float[] now = mMap.read (d,data [0], data [1], data [2], data [3], data [4], data [5]);
			string climate = mCalendarPan.GetClimateString((MapClimate)now[5]);
			mClimateBackground.sprite = Service.UIResource.Instance.GetInterfaceSprite("icon_climate_"+climate);
			//update datetime
			mClimateTxt.text = d + " " +(MonthName)m;
			//update time
			mTimeTxt.text = h.ToString().PadLeft(2, '0')+":"+mi.ToString().PadLeft(2, '0');;
		}

		/// <summary>
		/// OnOpenPanel runs before base.Show, so the board icons are in place by the time the panel
		/// becomes visible.
		/// </summary>
		public override void Show()
		{
			//open Panel
			OnOpenPanel ();
			base.Show ();

		}

		/// <summary>
		/// Bound to SHOW_CALENDAR in Init; it hides every icon on the board by calling
		/// OnClosePanel.
		/// </summary>
		private void OnHidePanel(int evt, object[] arguments)
		{
			//close Panel
			OnClosePanel ();
		}

		//update calendar data
		public void OnOpenCalendar(int evt, object[] arguments)
		{
			int curDates = (int)arguments[0];
			int curMonth = (int)arguments[1];

		}

		/// <summary>
		/// Paints today and up to two following days; the loop stops as soon as the day passes 30,
		/// so on day 31 nothing is drawn and on day 30 only one cell is.
		/// </summary>
		private void OnOpenPanel ()
		{	
			DateTime date = mMap.getDatetimeInGame();
			int day = date.Day;
			byte[][] data = mMap.getClimateData();
			for(int i = 0;i<3;i++)
			{
				// Checked before indexing, because mDayBroad has only 30 slots (indices 0 to 29).
				if(day > 30)
					return;
				float[] now = mMap.read(day,data[0], data[1], data[2], data[3], data[4], data[5]);
				MapClimate climateEnum;
				if(i==0)
				{
					// Only today's cell has its own background Image turned on, which marks it as
					// the current day.
					mDayBroad[day-1].GetComponent<Image>().enabled = true;
					climateEnum = (MapClimate)now[5];
				}
				else
				{
					// For later days the climate is the index of the largest entry among 1 through
					// Length-2, and it must beat entry 0. With {0.5, 0.2, 0.7, 0.1, 0.3, x}, index
					// 2 wins with 0.7. If nothing exceeds entry 0, it stays NONE, which shows as
					// sunshine.
					float max = now[0];
					climateEnum = MapClimate.NONE;
					// Stopping at Length-1 keeps the last entry, the one today's branch reads
					// directly, out of the comparison.
					for(int j = 1;j<(now.Length-1);j++)
					{
						if(now[j] > max)
						{
							max = now[j];
							climateEnum = (MapClimate)j;
						}
					}
				}
				// Each day cell needs a child named "Image"; the icon goes there, while the cell's
				// own Image is the today marker.
				Image climImage = mDayBroad[day-1].transform.Find("Image").GetComponent<Image>();
				climImage.sprite = Service.UIResource.Instance.GetInterfaceSprite("icon_climate_"+GetClimateString(climateEnum));
				climImage.enabled = true;
				day = day+1;
			}
				



		}

		/// <summary>
		/// Maps a climate to the suffix of an "icon_climate_" sprite name; any value not listed,
		/// NONE included, falls back to "sunshine".
		/// </summary>
		public string GetClimateString(MapClimate type)
		{
			switch(type)
			{
			case MapClimate.RAIN:
				return "rain";
			case MapClimate.FALL:
				return "fall";
			case MapClimate.SNOW:
				return "snow";
			case MapClimate.FIREFLY:
				return "firefly";
			default:
				return "sunshine";
			}
		}

		/// <summary>
		/// Integer division groups the months (1 to 12) in threes: 1 to 3 give Spring, 4 to 6
		/// Summer, 7 to 9 Fall, 10 to 12 Winter, and anything else Spring.
		/// </summary>
		public string GetSeasonString(int month)
		{
			// C# integer division truncates toward zero, so month 0 gives (-1)/3 = 0 and shows
			// Spring rather than a negative season.
			int season = (month-1)/3;
			if(season == 1)
				return "Summer";
			else if(season ==2)
				return "Fall";
			else if(season ==3)
				return "Winter";
			else
				return "Spring";
		}

		/// <summary>
		/// Reverses OnOpenPanel for all 30 cells, switching off both the today marker and the
		/// climate icon, so a later open starts from a blank board.
		/// </summary>
		private void OnClosePanel()
		{
			for(int i = 0;i<30;i++)
			{
				mDayBroad[i].GetComponent<Image>().enabled = false;
				mDayBroad[i].transform.Find("Image").GetComponent<Image>().enabled = false;
			}
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
