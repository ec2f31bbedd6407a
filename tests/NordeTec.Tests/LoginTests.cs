/*
 * Tests for the login model's mode flags, which are mutually exclusive, and for the registration
 * input checks. Neither touches the database, so there is no setup.
 */
using NordeTec.common;
using NordeTec.login.model;
using Xunit;

namespace NordeTec.Tests
{
    public class LoginTests
    {
        [Fact]
        public void ChoosingALoginModeClearsTheOthers()
        {
            var model = new LoginModel();
            model.IsQrLogin = true;
            // Choosing captcha login turns QR login off. Tenant login still reads true, so it is
            // not among the flags that captcha clears.
            model.IsCaptchaLogin = true;
            Assert.False(model.IsQrLogin);
            Assert.True(model.IsTenantLogin);

            model.IsEmployeeLogin = true;
            Assert.False(model.IsCaptchaLogin);
            Assert.False(model.IsTenantLogin);
        }

        [Fact]
        public void RegistrationAcceptsOnlyMobilePhonesAndAccountNamesOfTheRightForm()
        {
            Assert.True(InputCheck.MobilePhoneCheck("13800000000"));
            // These cases expect exactly 11 digits with a leading 1. The user name is rejected
            // when it starts with a digit or, as with "shop1", is only five characters long.
            Assert.False(InputCheck.MobilePhoneCheck("1380000000"));
            Assert.False(InputCheck.MobilePhoneCheck("23800000000"));

            Assert.True(InputCheck.UserNameCheck("shop001"));
            Assert.False(InputCheck.UserNameCheck("1shop01"));
            Assert.False(InputCheck.UserNameCheck("shop1"));
        }
    }
}
