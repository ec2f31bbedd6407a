using NordeTec.common;
using NordeTec.common.cache;
using NordeTec.login.model;
using NordeTec.tenant.model;
using Xunit;

namespace NordeTec.Tests
{
    public class LoginTests
    {
        public LoginTests()
        {
            TestDatabase.Fresh();
        }

        [Fact]
        public void ChoosingALoginModeClearsTheOthers()
        {
            var model = new LoginModel();
            Assert.True(model.IsTryAccountNotFilled);

            model.IsQrLogin = true;
            model.IsCaptchaLogin = true;
            Assert.False(model.IsQrLogin);
            Assert.True(model.IsTenantLogin);

            model.IsEmployeeLogin = true;
            Assert.False(model.IsCaptchaLogin);
            Assert.False(model.IsTenantLogin);
        }

        [Fact]
        public void EmployeesOtherThanTheAdministratorMayLogInOnlyWhenTheShopAllowsIt()
        {
            Assert.False(TenantConfig.AllowEmployeeLogin());

            TenantConfig.Set("ALLOW_EMPLOYEE_LOGIN", "1");
            Assert.True(TenantConfig.AllowEmployeeLogin());
        }

        [Fact]
        public void TheShopIsKnownOnceSyncHasWrittenItsInfo()
        {
            Assert.Null(TenantInfoCache.TenantInfo);

            SqliteHelper.Instance.InsertOrUpdate(new TenantInfo { TenantId = 7, Username = "shop001", OpenId = "open-7" });

            Assert.Equal("shop001", TenantInfoCache.TenantInfo.Username);
            Assert.Equal(7, TenantInfoCache.TenantInfo.TenantId);
        }

        [Fact]
        public void RegistrationAcceptsOnlyMobilePhonesAndAccountNamesOfTheRightForm()
        {
            Assert.True(InputCheck.MobilePhoneCheck("13800000000"));
            Assert.False(InputCheck.MobilePhoneCheck("1380000000"));
            Assert.False(InputCheck.MobilePhoneCheck("23800000000"));

            Assert.True(InputCheck.UserNameCheck("shop001"));
            Assert.False(InputCheck.UserNameCheck("1shop01"));
            Assert.False(InputCheck.UserNameCheck("shop1"));
        }
    }
}
