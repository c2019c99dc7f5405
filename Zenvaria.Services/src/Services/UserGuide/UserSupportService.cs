/*
 * Assembles the plain-text body of a support email from app, device, account and LTE module data,
 * and serves the subject line and the support contacts from config. Each field is written as
 * "Label: value", and a null or blank value becomes "-", so the body always has the same lines.
 * GetOsVersion joins the OS name and version and is shared by the email body and the console
 * summary.
 */
using System;
using System.Text;
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.LteService;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.PlatformRepositories.SystemInfo;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.UserGuide;
using Zenvaria.Interfaces.Services;
using Zenvaria.Utilities;

namespace Zenvaria.Services.Services.UserGuide
{
    public class UserSupportService : IUserSupportService
    {
        private ILoggerService LoggerService { get; }
        private ISystemInfoRepository SystemInfoRepository { get; }
        private IAppModel AppModel { get; }
        private IConfigService ConfigService { get; }
        private ICrossDeviceInfoRepository CrossDeviceInfoRepository { get; }

        public UserSupportService(IAppModel appModel, ISystemInfoRepository systemInfoRepository,
            IConfigService configService, ILoggerService loggerService,
            ICrossDeviceInfoRepository crossDeviceInfoRepository)
        {
            AppModel = appModel;
            SystemInfoRepository = systemInfoRepository;
            ConfigService = configService;
            LoggerService = loggerService;
            CrossDeviceInfoRepository = crossDeviceInfoRepository;
        }

        public string BuildSupportEmailBody(LteServiceResponse lteStatusLogs)
        {
            StringBuilder builder = new StringBuilder();

            string fieldValue; //This code is to send a stardardized email
            string stringToWrite;

            builder.AppendLine("Please describe your problem:");
            // Five empty lines leave room for the user to type a description above the gathered
            // details.
            for (int i = 0; i < 5; i++) { builder.AppendLine(); }
            builder.AppendLine("Let us know more about the problem:");
            // App version
            string appVersion = SystemInfoRepository.GetAppVersion();
            string buildNumber = SystemInfoRepository.GetBuildNumber();
            fieldValue = appVersion + buildNumber;
            // The blank test runs on the joined text, so "-" appears only when both parts are
            // blank; version "2.1" with an empty build still gives "2.1 ()".
            stringToWrite = string.IsNullOrWhiteSpace(fieldValue) ? "-" : $"{appVersion} ({buildNumber})";
            builder.AppendLine("App v: " + stringToWrite);

            // OS version
            fieldValue = GetOsVersion();
            // GetOsVersion always puts a space between its parts, so two null parts give " ",
            // which is whitespace and becomes "-".
            stringToWrite = string.IsNullOrWhiteSpace(fieldValue) ? "-" : fieldValue;
            builder.AppendLine("OS: " + stringToWrite);

            // Phone model
            fieldValue = SystemInfoRepository.GetPhoneModel();
            stringToWrite = string.IsNullOrWhiteSpace(fieldValue) ? "-" : fieldValue;
            builder.AppendLine("Phone Model: " + stringToWrite);

            // Activation Code
            fieldValue = AppModel.ActivationInfo?.DeviceCode;
            stringToWrite = string.IsNullOrWhiteSpace(fieldValue) ? "-" : fieldValue;
            builder.AppendLine("Activation Code: " + stringToWrite);

            // PhoneId
            fieldValue = CrossDeviceInfoRepository.GetUniqueDeviceId();
            stringToWrite = string.IsNullOrWhiteSpace(fieldValue) ? "-" : fieldValue;
            builder.AppendLine("PhoneId: " + stringToWrite);

            // Zenvaria Phone #
            fieldValue = AppModel.ExistingAccountPhoneNumber ?? AppModel.ActivationInfo?.ZenvariaPhoneNumber;
            stringToWrite = string.IsNullOrWhiteSpace(fieldValue) ? "-" : fieldValue;
            builder.AppendLine("Zenvaria Phone #: " + stringToWrite);

            // Product
            stringToWrite = "-";
            if (AppModel.ActivationInfo != null)
            {
                // TeloAir2
                if (AppModel.ActivationInfo.ProductFeatures.Contains(ProductFeaturesEnum.TeloAir2))
                {
                    stringToWrite = "TeloAir2";
                }
                else if (AppModel.ActivationInfo.ProductFeatures.Contains(ProductFeaturesEnum.GtcLteAdapter))
                {
                    stringToWrite = "4G Adapter";
                }
            }

            // The extra newline leaves a blank line between the device fields and the LTE section.
            builder.AppendLine("Product: " + stringToWrite + Environment.NewLine);

            // The LTE section is added only when both the response and its Parameters are present;
            // otherwise the body ends after Product.
            if (lteStatusLogs?.Parameters != null)
            {
                builder.AppendLine("LTE Module info:");
                // TimeStamp is treated as Unix time and shown through ConvertUnixTimeTo with UTC
                // kind.
                builder.AppendLine($"UTC TimeStamp: {lteStatusLogs.TimeStamp.ConvertUnixTimeTo(DateTimeKind.Utc)}");
                foreach (var parameter in lteStatusLogs.Parameters)
                {
                    // Each parameter prints as "Key: Value" in the order Parameters gives, with a
                    // blank value written as "-".
                    stringToWrite = string.IsNullOrWhiteSpace(parameter.Value) ? "-" : parameter.Value;
                    builder.AppendLine(parameter.Key + ": " + stringToWrite);
                }
            }
            return builder.ToString();
        }

        public string BuildSupportEmailSubject() => "Zenvaria Setup app problem report";
        public string GetSupportEmail() => ConfigService.SupportEmail;
        public string GetSupportPhoneNumber() => ConfigService.SupportPhoneNumber;

        public void OutputAppInfoToConsole()
        {
            // One line sums up debug mode, API prefix, environment and OS, using the same OS text
            // as the email body.
            LoggerService.Console($"|| IsDebug: {ConfigService.IsDebugMode} || API version: {ConfigService.ApiPrefixes.WebApiPrefix} || Environment: {ConfigService.Environment} || OS: {GetOsVersion()} ||");
        }
        #region Helper Methods

        private string GetOsVersion()
        {
            string osName = SystemInfoRepository.GetOperationSystemName();
            string osVersion = SystemInfoRepository.GetOperationSystemVersion();

            return $"{osName} {osVersion}";
        }
        #endregion
    }
}
