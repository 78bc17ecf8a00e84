/*
 * Stand-in for the TransPC recorders' answer to the UDP device search (032 NetworkTpcFinder). It listens
 * on 127.0.0.1 only, on the search ports 10020 and 10025, and follows the devices' protocol: "get" is
 * answered with one "TPC_MESSAGE;NAME=..;DESC=..;PORT=..;ID=..;TRANET=0;ISVHM=0" datagram per simulated
 * recorder, sent back to the asking socket; "wait" makes it ignore "get" until "listen" (or any other
 * word) comes. The recorders announced are the ports given on the command line (default 10010); the
 * library (tpcaccess.c) simulates the recorder of each such "127.0.0.1:<port>".
 * Usage: tpcaccess-responder [port ...]
 */
#include <arpa/inet.h>
#include <ctype.h>
#include <poll.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include "tpcaccess.h"

static const int searchPorts[] = { 10020, 10025 };

int main(int argc, char **argv)
{
    int ports[64], nports = 0;
    for (int i = 1; i < argc && nports < 64; i++)
        ports[nports++] = atoi(argv[i]);
    if (nports == 0)
        ports[nports++] = 10010;

    struct pollfd fds[2];
    int waiting[2] = { 0, 0 };
    for (int i = 0; i < 2; i++) {
        struct sockaddr_in addr = { 0 };
        addr.sin_family = AF_INET;
        addr.sin_port = htons(searchPorts[i]);
        addr.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
        fds[i].fd = socket(AF_INET, SOCK_DGRAM, 0);
        fds[i].events = POLLIN;
        if (fds[i].fd < 0 || bind(fds[i].fd, (struct sockaddr *)&addr, sizeof(addr)) != 0) {
            perror("tpcaccess-responder: bind");
            return 1;
        }
    }
    printf("tpcaccess-responder: answering on 127.0.0.1:10020 and :10025 for");
    for (int i = 0; i < nports; i++)
        printf(" 127.0.0.1:%d", ports[i]);
    printf("\n");
    fflush(stdout);

    for (;;) {
        if (poll(fds, 2, -1) < 0)
            return 1;
        for (int i = 0; i < 2; i++) {
            if (!(fds[i].revents & POLLIN))
                continue;
            char buffer[512];
            struct sockaddr_in from;
            socklen_t fromLength = sizeof(from);
            ssize_t n = recvfrom(fds[i].fd, buffer, sizeof(buffer) - 1, 0, (struct sockaddr *)&from, &fromLength);
            if (n < 0)
                continue;
            buffer[n] = 0;
            for (char *c = buffer; *c; c++)
                *c = (char)tolower((unsigned char)*c);
            if (strcmp(buffer, "wait") == 0) {
                waiting[i] = 1;
            } else if (strcmp(buffer, "get") != 0) {
                waiting[i] = 0;
            } else if (!waiting[i]) {
                for (int p = 0; p < nports; p++) {
                    char name[64], desc[96], message[400];
                    uint64_t mac;
                    sim_identity(ports[p], name, sizeof(name), desc, sizeof(desc), &mac);
                    snprintf(message, sizeof(message), "TPC_MESSAGE;NAME=%s;DESC=%s;PORT=%d;ID=%llu;TRANET=0;ISVHM=0",
                             name, desc, ports[p], (unsigned long long)mac);
                    sendto(fds[i].fd, message, strlen(message), 0, (struct sockaddr *)&from, fromLength);
                }
            }
        }
    }
}
