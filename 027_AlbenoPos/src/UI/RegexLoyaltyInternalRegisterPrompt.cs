/*
 * Decides whether a scanned input registers a loyalty card by testing it against two patterns and,
 * on a match, loading the card through CardsServerOnCard and the host's card holder.
 * DoPromptLoyaltyRegister must run before the properties are read, because it fills buffer,
 * bufferAlter, cardsServerResult and error. A five-character input that matches the second pattern
 * is looked up by that number. Otherwise, an input that matches the first pattern is parsed as a
 * Guid and looked up by it.
 */
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;
using System;
using System.Text.RegularExpressions;

namespace Albeno.Pos.UI
{
    internal class RegexLoyaltyInternalRegisterPrompt : IScanInputOnPromptSpecial
    {
        private string buffer;
        private string bufferAlter;
        private string input;
        private readonly string regExInternaKartica;
        /// <summary>
        /// An empty string turns off the five-character branch. Null is not allowed, because its
        /// Length is read before any other test.
        /// </summary>
        private readonly string regExPenzionerskaKartica;
        private CardsServerOnCard cardsServerOnCard;
        /// <summary>
        /// This is the card result that already exists when the prompt is built. Whether it is null
        /// sets the flag given to CardsServerOnCard, and it is handed back unchanged when no branch
        /// accepts the input.
        /// </summary>
        private readonly ICardsServerResult cardsServerCurrent;
        private readonly Host host;
        private Errors error;
        private ICardsServerResult cardsServerResult;

        internal RegexLoyaltyInternalRegisterPrompt(Host host, string input, string regExInternaKartica, string regExPenzionerskaKartica, ICardsServerResult cardsServerCurrent)
        {
            this.regExInternaKartica = regExInternaKartica;
            this.regExPenzionerskaKartica = regExPenzionerskaKartica;
            this.input = input;
            this.host = host;
            this.cardsServerCurrent = cardsServerCurrent;

            OnLogger.OnDebugLog(string.Format("RegexLoyaltyInternalRegisterPrompt iniitalization. Input: {0}, regExInternaKartica: {1}, regExPenzionerskaKartica: {2}", input, regExInternaKartica, regExPenzionerskaKartica));
        }

        public PromptSpecialRegistration DoPromptLoyaltyRegister()
        {
            // A new instance is created on each call. Its second argument is true only when no
            // current result was supplied.
            cardsServerOnCard = new CardsServerOnCard(host, cardsServerCurrent == null);

            // Both the pattern and an exact length of 5 are required. For example, "12345"
            // matching the pattern is handled here, while a six-character match falls through to
            // the Guid test.
            if (regExPenzionerskaKartica.Length > 0 && Regex.IsMatch(input, regExPenzionerskaKartica) && input.Length == 5)
            {
                OnLogger.OnDebugLog(string.Format("RegexLoyaltyInternalRegisterPrompt DoPromptLoyaltyRegister input is a match. input: {0}, regExPenzionerskaKartica: {1}", input, regExPenzionerskaKartica));

                // The lookup passes the number together with an empty Guid, the reverse of the
                // Guid branch below, which passes a Guid and no number.
                cardsServerResult = cardsServerOnCard.Get(Guid.Empty, input, false);

                // Non-empty CarderGet text signals failure: the message becomes Error and the
                // result is dropped. This branch returns Skip, while the same failure in the Guid
                // branch returns No.
                if (!string.IsNullOrEmpty(cardsServerResult.CarderGet))
                {
                    OnLogger.OnDebugLog(string.Format("Error on cardsServerOnCard.Get method /ERROR/: {0}", cardsServerResult.CarderGet));
                    error = new Errors(cardsServerResult.CarderGet);
                    cardsServerResult = null;
                    return PromptSpecialRegistration.Skip;
                }

                // The scanned number itself becomes the alternate buffer. Buffer is set only if
                // the host now holds a card, so it can stay null even when the answer is Yes.
                bufferAlter = input;

                if (host.Carder != null && host.Carder.Card != null)
                {
                    buffer = host.Carder.Card.Ptr.ToString();
                }

                return PromptSpecialRegistration.Yes;
            }

            if (regExInternaKartica.Length > 0 && Regex.IsMatch(input, regExInternaKartica))
            {
                OnLogger.OnDebugLog(string.Format("RegexLoyaltyInternalRegisterPrompt DoPromptLoyaltyRegister input is a match. input: {0}, regExInternaKartica: {1}", input, regExInternaKartica));
                // GuidParse returns Guid.Empty when the text cannot be parsed, so a pattern match
                // that is not valid Guid text ends at the final No.
                Guid transAction = this.GuidParse(input);

                if (transAction != Guid.Empty)
                {

                    cardsServerResult = cardsServerOnCard.Get(transAction, null, false);

                    if (!string.IsNullOrEmpty(cardsServerResult.CarderGet))
                    {
                        OnLogger.OnDebugLog(string.Format("Error on cardsServerOnCard.Get method /ERROR/: {0}", cardsServerResult.CarderGet));
                        error = new Errors(cardsServerResult.CarderGet);
                        cardsServerResult = null;
                        return PromptSpecialRegistration.No;
                    }

                    try
                    {
                        // The card's alternate track is taken only under the same pattern and
                        // length-5 rule used for the input above. If it does not match,
                        // bufferAlter stays null. Any exception, for example from a missing card
                        // holder or a null track, sets bufferAlter to empty instead of failing the
                        // registration.
                        if (!string.IsNullOrEmpty(regExPenzionerskaKartica) &&  Regex.IsMatch(host.Carder.Card.AlterTrack, regExPenzionerskaKartica) && host.Carder.Card.AlterTrack.Length == 5)
                        {
                            bufferAlter = host.Carder.Card.AlterTrack;
                        }
                    }
                    catch
                    {
                        bufferAlter = string.Empty;
                    }

                    if (host.Carder != null && host.Carder.Card != null)
                    {
                        buffer = host.Carder.Card.Ptr.ToString();
                    }

                    return PromptSpecialRegistration.Yes;
                }
            }

            // Reached when neither pattern accepts the input, or when the Guid could not be
            // parsed. CardsServerResult then reports the result given to the constructor.
            cardsServerResult = cardsServerCurrent;
            return PromptSpecialRegistration.No;
        }

        /// <summary>
        /// Converts the input to a Guid without throwing. For example, "abc" logs a FormatException
        /// and yields Guid.Empty.
        /// </summary>
        internal Guid GuidParse(string input)
        {
            Guid transAction;

            try
            {
                OnLogger.OnDebugLog(string.Format("RegexLoyaltyInternalRegisterPrompt GuidParse on Input: {0}", input));
                transAction = new Guid(input);
                OnLogger.OnDebugLog("RegexLoyaltyInternalRegisterPrompt GuidParse status OK");
            }
            catch (FormatException e)
            {
                OnLogger.OnErrorLog("GuidParse FormatException: ", e);
                transAction = Guid.Empty;
            }
            catch (Exception e)
            {
                // Any other error, such as a null input, is logged separately and also mapped to
                // Guid.Empty.
                OnLogger.OnErrorLog("GuidParse Exception: ", e);
                transAction = Guid.Empty;
            }

            return transAction;
        }

        public string Buffer
        {
            get { return buffer; }
        }

        public IxdaTia.TelmeTec.QRData QR_DATA
        {
            get
            {
                return null;
            }
        }

        public string BufferAlter
        {
            get { return bufferAlter; }
        }

        public ICardsServerResult CardsServerResult
        {
            get { return cardsServerResult; }
        }

        public Errors Error
        {
            get { return error; }
        }

        public bool OnPromptMasterReset
        {
            get { return false; }
        }
    }
}
