/*
 * Checks what a fresh Phone shows on launch. It opens the login form with sign-up hidden, and once
 * a user has signed up, starting again goes straight to Home.
 */
using AndroidHost;
using Xunit;

namespace Tracking.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsLoginFormWithSignUpHidden()
        {
            using var phone = new Phone().Start();
            Assert.Equal("MainActivity", phone.Top);
            Assert.True(phone.Shown("LoginBtnSubmit"));
            Assert.False(phone.Shown("hojblbtnSignUp"));
        }

        [Fact]
        public void StoredLoginGoesStraightHome()
        {
            using var phone = new Phone().Start().SignUp("Ann", "Lee", "9000000001", "pw");
            Assert.Equal("HomePageActivity", phone.Top);
            // A second Start on the same phone must skip login, so the sign-up has been kept.
            phone.Start();
            Assert.Equal("HomePageActivity", phone.Top);
        }
    }
}
