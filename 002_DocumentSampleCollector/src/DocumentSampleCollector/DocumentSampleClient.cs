/*
 * Describes the document sample collector to the customer experience services: always enabled,
 * typed as document sample, working from an absolute path resolved from a configured directory.
 */
using CaldaVel.Common;
using CaldaVel.EnterpriseServices;
using System;

namespace DocumentSampleCollector
{
	class DocumentSampleClient : ICustomerExperienceClient
	{
		public DocumentSampleClient()
		{
		}

		public bool IsEnabled
		{
			get { return true; }
		}

		public CustomerExperienceType Type
		{
			get { return CustomerExperienceType.DocumentSample; }
		}

		public string WorkingDirectory
		{
			get { return AbsolutePath.GetAbsolutePath(CustomerExperience.Resources.WorkingDirectory); }
		}
	}
}
