// Stand-in for Google Mobile Ads' ad request and its builder (GoogleMobileAds.Api), written for this project's callers.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
	public enum Gender
	{
		Unknown,
		Male,
		Female
	}

	public class AdRequest
	{
		public const string TestDeviceSimulator = "SIMULATOR";

		public List<string> testDevices = new List<string>();
		public List<string> keywords = new List<string>();
		public Gender gender = Gender.Unknown;
		public DateTime? birthday;
		public bool? tagForChildDirectedTreatment;
		public Dictionary<string, string> extras = new Dictionary<string, string>();

		public class Builder
		{
			readonly AdRequest _request = new AdRequest();

			public Builder AddTestDevice(string deviceId)
			{
				_request.testDevices.Add(deviceId);
				return this;
			}

			public Builder AddKeyword(string keyword)
			{
				_request.keywords.Add(keyword);
				return this;
			}

			public Builder SetGender(Gender gender)
			{
				_request.gender = gender;
				return this;
			}

			public Builder SetBirthday(DateTime birthday)
			{
				_request.birthday = birthday;
				return this;
			}

			public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
			{
				_request.tagForChildDirectedTreatment = tagForChildDirectedTreatment;
				return this;
			}

			public Builder AddExtra(string key, string value)
			{
				_request.extras[key] = value;
				return this;
			}

			public AdRequest Build()
			{
				return _request;
			}
		}
	}
}
