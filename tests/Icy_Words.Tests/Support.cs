using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Icy_Words.Tests
{
    /// <summary>
    /// Each test starts from an empty save folder, the shipped word list and the start-up flags cleared,
    /// and fails when the program raised an error on its message loop.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        static readonly List<Exception> uiErrors = new List<Exception>();

        static GameTest()
        {
            // The save folder lies under XDG_CONFIG_HOME: the tests keep theirs in a temporary folder
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "icy-words-tests-" + Process.GetCurrentProcess().Id));
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (sender, e) => uiErrors.Add(e.Exception);
        }

        protected GameTest()
        {
            uiErrors.Clear();
            // Completion events of downloads and workers come back to the test's thread as to the program's
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            foreach (string file in Directory.GetFiles(Program.SavePath))
                File.Delete(file);

            Program.SplashOpen = Program.MainMenuReady = Program.GameReady = false;
            Program.ContinueGame = Program.CloseGame = Program.Finished = false;
            WelnoRix.Debug.Enabled = false;
            Program.fileop.setreginfo(null, null, null);
            Program.LoadWordList();
        }

        public virtual void Dispose()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
            Program.audio.StopBackgroundMusic();

            Assert.Empty(uiErrors);
        }

        protected static string SaveFile(string name)
        {
            return Path.Combine(Program.SavePath, name);
        }

        /// <summary>
        /// Settings as Options saves them: effects on or off, volume and skill
        /// </summary>
        protected static void Settings(int sfx, int volume, int skill)
        {
            Program.fileop.SaveSettings(sfx, volume, skill);
        }

        /// <summary>
        /// Pumps the message loop until the condition holds
        /// </summary>
        protected static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("the program did not get there in " + seconds + " s");
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        protected static void Pump(int milliseconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// The main menu as Program.Main builds it: shown, its Load has built the menu and the game
        /// </summary>
        protected static MainMenu StartMenu()
        {
            MainMenu menu = new MainMenu();
            menu.Show();
            WaitFor(() => Program.MainMenuReady && Program.GameReady);
            return menu;
        }

        /// <summary>
        /// Plays from the menu's New Game or Resume Game: the steps run once the game has loaded, then
        /// Escape leaves the game unless the steps ended it. Other forms go to the answer.
        /// </summary>
        protected static Dialogs Play(MainMenu menu, string choice, Action<Game> steps, Func<Form, bool> answer = null)
        {
            Dialogs dialogs = new Dialogs(form =>
            {
                Game game = form as Game;
                if (game == null)
                    return answer != null && answer(form);
                if (Priv.Get<bool>(game, "Loading"))
                    return false;
                steps(game);
                if (game.Visible)
                    Key(game, Keys.Escape);
                return true;
            });
            using (dialogs)
            {
                Click(menu, choice);
            }
            return dialogs;
        }

        /// <summary>
        /// A game of the given skill, loaded as the menu shows it, with the drop timer stopped
        /// </summary>
        protected static Game NewGame(int skill)
        {
            Settings(1, 100, skill);
            Game game = new Game();
            game.Show();
            Priv.Get<Timer>(game, "tmrDropBlock").Enabled = false;
            return game;
        }

        protected static void Key(Game game, Keys key)
        {
            Priv.Call(game, "Game_KeyDown", game, new KeyEventArgs(key));
        }

        /// <summary>
        /// Puts a block on the board as a landing does
        /// </summary>
        protected static void Put(Game game, int x, int y, char letter)
        {
            Priv.Get<char[,]>(game, "LetterArray")[x, y] = letter;
            Priv.Call(game, "MoveImageToBoard", x, y, letter);
            Priv.Get<PictureBox[,]>(game, "Letter")[x, y].Visible = true;
        }

        protected static char At(Game game, int x, int y)
        {
            return Priv.Get<char[,]>(game, "LetterArray")[x, y];
        }

        /// <summary>
        /// Makes the falling block the given letter, moves it to the column and drops it with Space
        /// </summary>
        protected static void Drop(Game game, char letter, int column)
        {
            Priv.Set(game, "LastLetter", letter);
            PictureBox master = Priv.Get<PictureBox>(game, "picMasterBlock");
            // Left and Right work once the block's bottom edge is inside the glass
            WaitFor(() => master.Top >= -48);
            for (int i = 0; i < 9 && master.Left != 15 + 49 * column; i++)
                Key(game, master.Left > 15 + 49 * column ? Keys.Left : Keys.Right);
            Assert.Equal(15 + 49 * column, master.Left);
            Key(game, Keys.Space);
        }

        protected static Label Choice(MainMenu menu, string text)
        {
            return Priv.Get<Label[]>(menu, "Choices").Single(label => label.Text == text);
        }

        /// <summary>
        /// Clicks a menu choice as the player does; a choice that opens a modal form returns when it closes
        /// </summary>
        protected static void Click(MainMenu menu, string text)
        {
            Priv.Call(menu, "Menu_Click", Choice(menu, text), EventArgs.Empty);
        }
    }

    /// <summary>
    /// Private members of the program's classes, by name
    /// </summary>
    public static class Priv
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static Type TypeOf(object target)
        {
            return target as Type ?? target.GetType();
        }

        static object Instance(object target)
        {
            return target is Type ? null : target;
        }

        public static T Get<T>(object target, string name)
        {
            for (Type type = TypeOf(target); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Any);
                if (field != null)
                    return (T)field.GetValue(Instance(target));
                PropertyInfo property = type.GetProperty(name, Any);
                if (property != null)
                    return (T)property.GetValue(Instance(target), null);
            }
            throw new MissingMemberException(TypeOf(target).Name, name);
        }

        public static void Set(object target, string name, object value)
        {
            for (Type type = TypeOf(target); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Any);
                if (field != null)
                {
                    field.SetValue(Instance(target), value);
                    return;
                }
            }
            throw new MissingMemberException(TypeOf(target).Name, name);
        }

        public static object Call(object target, string name, params object[] args)
        {
            MethodInfo method = TypeOf(target).GetMethods(Any).Single(m => m.Name == name
                && m.GetParameters().Length == args.Length
                && m.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(fits => fits));
            try
            {
                return method.Invoke(Instance(target), args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }

    /// <summary>
    /// Answers the forms the program opens while an action runs: timers on the test's thread, which
    /// tick inside modal loops too, hand each new visible form to the handler until it returns true.
    /// A timer does not tick again while its handler runs, so each tick starts the next timer: a form
    /// opened from inside a handler is answered too. Message boxes are recorded as "caption: text".
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        public readonly List<string> Seen = new List<string>();
        readonly Func<Form, bool> handler;
        readonly HashSet<Form> done;
        readonly HashSet<Form> busy = new HashSet<Form>();
        readonly List<Timer> timers = new List<Timer>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        Exception error;

        public Dialogs(Func<Form, bool> handler)
        {
            this.handler = handler;
            done = new HashSet<Form>(Application.OpenForms.Cast<Form>().Where(form => form.Visible));
            Next();
        }

        void Next()
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += Tick;
            timers.Add(timer);
            timer.Start();
        }

        void Tick(object sender, EventArgs e)
        {
            ((Timer)sender).Stop();
            Next();
            if (error == null && clock.Elapsed.TotalSeconds > 120)
                error = new TimeoutException("the forms were not answered in time");

            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (done.Contains(form) || busy.Contains(form) || !form.Visible)
                    continue;

                busy.Add(form);
                try
                {
                    if (Text(form) != null && !Seen.Contains(Text(form)))
                        Seen.Add(Text(form));
                    if (error != null)
                        throw error;
                    if (handler(form))
                        done.Add(form);
                }
                catch (Exception ex)
                {
                    // A failed step closes what it was answering, so the action can return
                    error = error ?? ex;
                    done.Add(form);
                    Program.CloseGame = false;
                    form.Close();
                }
                busy.Remove(form);
            }
            timers.Remove((Timer)sender);
            ((Timer)sender).Dispose();
        }

        /// <summary>
        /// A message box's caption and text
        /// </summary>
        static string Text(Form form)
        {
            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return text == null ? null : form.Text + ": " + text.GetValue(form);
        }

        public void Dispose()
        {
            foreach (Timer timer in timers.ToList())
                timer.Dispose();
            if (error != null)
                throw new Exception("answering a form failed", error);
        }

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandchild in All(child))
                    yield return grandchild;
            }
        }

        /// <summary>
        /// Clicks the form's button that reads text
        /// </summary>
        public static bool Press(Form form, string text)
        {
            All(form).OfType<Button>().First(button => button.Text.Replace("&", "") == text).PerformClick();
            return true;
        }

        /// <summary>
        /// Types into the InputBox and presses OK
        /// </summary>
        public static bool Type(Form form, string text)
        {
            All(form).OfType<TextBox>().Single().Text = text;
            return Press(form, "OK");
        }

        public static bool IsMessage(Form form, string caption)
        {
            return Text(form) != null && form.Text == caption;
        }
    }
}
