/*
 * Declares the hooks a settings tab page offers its host SettingsForm: setup, refresh, validation
 * and saving.
 */
using System;
using System.Windows.Forms;

using CaldaVel.Common;
using CaldaVel.Common.Windows;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
	internal interface ITabPageListener
	{
		void Initialize(SettingsForm tabControlHostForm);

		void UpdateListener();

		Boolean DataPassedValidation();

		void SaveData();
	}
}
