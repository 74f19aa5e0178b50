using System;
using System.Collections.Generic;
using System.Globalization;
using NorneRel.Analytics.Events.Api;
using JsonFx.Json;

namespace NorneRel.Analytics.Events.Impl {
	// Wrapper for UserProperties data
	public class FacebookUserProperties: IAnalyticsUserPropertesData {
		private Dictionary<string, object> facebookProperties;
		private string gender, userDataProvider = "facebook";
		
		public FacebookUserProperties(string fbResultJson) {
			this.facebookProperties = new Dictionary<string, object>();
			// Stays "unknown" unless the result holds a gender, which may then replace it with
			// null if not a string.
			this.gender = "unknown";
			
			// Parse the original Facebook Graph API query result for allowable user data attributes
			Dictionary<string, object> graphResult = new JsonReader(fbResultJson).Deserialize<Dictionary<string, object>>();
			// Only fields from GetAPIUserPropertyQuery are expected; any other key except the ones
			// handled here is copied as is.
			foreach (KeyValuePair<string, object> graphAttribute in graphResult) {
				if (graphAttribute.Key.Equals("birthday")) {
					DateTime dateValue = new DateTime();
					// Birthdays are normalised to yyyy-MM-dd. Text must be the Graph API's full
					// MM/dd/yyyy, so a year or a month and day alone is dropped, as is a value that
					// is neither text nor a DateTime.
					if ((graphAttribute.Value is string) && DateTime.TryParseExact(graphAttribute.Value as string, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue)) {
						this.AppendToData(graphAttribute.Key, dateValue.ToString("yyyy-MM-dd"));
					} else if (graphAttribute.Value is DateTime) {
						this.AppendToData(graphAttribute.Key, ((DateTime)graphAttribute.Value).ToString("yyyy-MM-dd"));
					}
				} else if (graphAttribute.Key.Equals("gender")) {
					// Gender is held separately rather than stored with the properties.
					this.gender = graphAttribute.Value as string;
				} else if (graphAttribute.Key.Equals("friends")) {
					Dictionary<string, object> friends = graphAttribute.Value as Dictionary<string, object>;
					if (friends != null && friends.ContainsKey("summary")) {
						friends = friends["summary"] as Dictionary<string, object>;
						if (friends != null && friends.ContainsKey("total_count")) {
							// friends.limit(0) returns no friends, only the summary, so only the
							// total count is kept.
							this.AppendToData("total_friends", friends["total_count"]);
						}
					}
				} else if(!graphAttribute.Key.Equals("id")) {
					this.AppendToData(graphAttribute.Key, graphAttribute.Value);
				}
			}
		}

		// Append user data to the Facebook Data bundle
		private void AppendToData(string key, object value) {
			// Overwrites instead of adding so a repeated key cannot throw.
			if (facebookProperties.ContainsKey(key)) {
				this.facebookProperties[key] = value;
			} else {
				this.facebookProperties.Add(key, value);
			}
		}

		// Get the gender retrieved from the Facebook result
		public string GetGender() {
			return this.gender;
		}

		// Get the user data provider facebook for user attribute namespacing
		public string GetUserDataProvider() {
			return this.userDataProvider;
		}
		
		// Get the formatted user properties
		public Dictionary<string, object> GetUserPropertiesData() {
			return this.facebookProperties;
		}

		// Get the facebook Graph API query for User Properties
		public static string GetAPIUserPropertyQuery() {
			// friends.limit(0) requests the friend count summary without the friend list.
			return "me?fields=first_name,last_name,birthday,locale,link,timezone,gender,friends.limit(0)";
		}		
	}
}
